// Stand-in for Prism.Core (Prism 8): the event aggregator, weakly held subscriptions by default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }

    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid _token = Guid.NewGuid();
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public bool Equals(SubscriptionToken other) => other != null && _token == other._token;

        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);

        public override int GetHashCode() => _token.GetHashCode();

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        internal SubscriptionToken Add(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            var subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive, filter, new SubscriptionToken(Unsubscribe));
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        /// <summary>
        /// Removes every subscription whose live delegate matches, unlike Prism's Unsubscribe,
        /// which removes only the first subscription whose action equals the given delegate.
        /// </summary>
        internal void Remove(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Matches(action));
            }
        }

        internal void Deliver(object[] arguments)
        {
            List<(Delegate Action, ThreadOption Thread)> targets = new List<(Delegate, ThreadOption)>();
            lock (_subscriptions)
            {
                foreach (Subscription subscription in _subscriptions.ToList())
                {
                    Delegate action = subscription.Action.Target;
                    if (action == null)
                    {
                        _subscriptions.Remove(subscription);
                        continue;
                    }

                    Delegate filter = subscription.Filter?.Target;
                    if (subscription.Filter != null && filter == null)
                    {
                        _subscriptions.Remove(subscription);
                        continue;
                    }

                    if (filter == null || (bool)filter.DynamicInvoke(arguments))
                    {
                        targets.Add((action, subscription.ThreadOption));
                    }
                }
            }

            foreach ((Delegate action, ThreadOption thread) in targets)
            {
                switch (thread)
                {
                    case ThreadOption.UIThread:
                        // This stub delivers UIThread events through Xamarin.Forms
                        // Device.BeginInvokeOnMainThread, whereas Prism posts to the
                        // SynchronizationContext the EventAggregator captured when it was
                        // constructed and throws InvalidOperationException at Subscribe when that
                        // context is null.
                        Device.BeginInvokeOnMainThread(() => Invoke(action, arguments));
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => Invoke(action, arguments));
                        break;
                    default:
                        Invoke(action, arguments);
                        break;
                }
            }
        }

        private static void Invoke(Delegate action, object[] arguments)
        {
            try
            {
                action.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }

        private sealed class Subscription
        {
            public Subscription(Delegate action, ThreadOption threadOption, bool keepAlive, Delegate filter, SubscriptionToken token)
            {
                Action = new DelegateReference(action, keepAlive);
                Filter = filter == null ? null : new DelegateReference(filter, keepAlive);
                ThreadOption = threadOption;
                Token = token;
            }

            public DelegateReference Action { get; }

            public DelegateReference Filter { get; }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; }

            public bool Matches(Delegate action) => Action.Target is Delegate live && live.Method == action.Method && Equals(live.Target, action.Target);
        }

        private sealed class DelegateReference
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _type;

            public DelegateReference(Delegate action, bool keepAlive)
            {
                if (keepAlive || action.Target == null)
                {
                    _strong = action;
                    return;
                }

                _target = new WeakReference(action.Target);
                _method = action.Method;
                _type = action.GetType();
            }

            public Delegate Target
            {
                get
                {
                    if (_strong != null)
                    {
                        return _strong;
                    }

                    object target = _target.Target;
                    return target == null ? null : Delegate.CreateDelegate(_type, target, _method);
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Add(action ?? throw new ArgumentNullException(nameof(action)), threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual void Publish() => Deliver(Array.Empty<object>());

        public virtual void Unsubscribe(Action subscriber) => Remove(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            return Add(action ?? throw new ArgumentNullException(nameof(action)), threadOption, keepSubscriberReferenceAlive, filter);
        }

        public virtual void Publish(TPayload payload) => Deliver(new object[] { payload });

        public virtual void Unsubscribe(Action<TPayload> subscriber) => Remove(subscriber);
    }
}
