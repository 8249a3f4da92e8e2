// Stand-in for Xamarin.CommunityToolkit 1.x: EventToCommandBehavior runs its command when the named event fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private static readonly MethodInfo _handlerMethod =
            typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnTriggerHandled));

        private VisualElement _view;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            SetBinding(BindingContextProperty, new Binding(BindingContextProperty.PropertyName, source: bindable));
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            RemoveBinding(BindingContextProperty);
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            behavior.Unsubscribe();
            behavior.Subscribe();
        }

        private void Subscribe()
        {
            if (_view == null || string.IsNullOrWhiteSpace(EventName))
            {
                return;
            }

            _eventInfo = _view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: couldn't resolve the event {EventName}", nameof(EventName));
            _handler = _handlerMethod.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(_view, _handler);
        }

        private void Unsubscribe()
        {
            if (_eventInfo != null && _handler != null && _view != null)
            {
                _eventInfo.RemoveEventHandler(_view, _handler);
            }

            _eventInfo = null;
            _handler = null;
        }

        private void OnTriggerHandled(object sender, object eventArgs)
        {
            // No EventArgsConverter is applied: without a CommandParameter the raw event arguments
            // go to the command, while Xamarin.CommunityToolkit first passes them through its
            // EventArgsConverter when one is set.
            var parameter = CommandParameter ?? eventArgs;
            var command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
