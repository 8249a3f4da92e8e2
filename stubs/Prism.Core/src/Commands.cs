// Stand-in for Prism.Core (Prism 8): delegate commands with tracked CanExecute.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand, IActiveAware
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        private bool _isActive;

        public virtual event EventHandler CanExecuteChanged;

        public virtual event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            // Raises IsActiveChanged directly from the setter, whereas Prism routes this through a
            // protected virtual OnIsActiveChanged that subclasses can override; this stub has no
            // such hook.
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void RaiseCanExecuteChanged() => OnCanExecuteChanged();

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Observing the same property twice subscribes it twice here, so CanExecuteChanged fires
        /// twice per change, unlike Prism's DelegateCommandBase, which records the observed
        /// expressions and throws ArgumentException on a repeat.
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            PropertyObserver.Observe(propertyExpression.Body, RaiseCanExecuteChanged);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
            TypeInfo type = typeof(T).GetTypeInfo();
            if (type.IsValueType && (!type.IsGenericType || typeof(Nullable<>) != type.GetGenericTypeDefinition()))
            {
                throw new InvalidCastException("T for DelegateCommand<T> is not an object nor Nullable.");
            }
        }

        public void Execute(T parameter) => _executeMethod(parameter);

        public bool CanExecute(T parameter) => _canExecuteMethod(parameter);

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            Func<bool> canExecute = canExecuteExpression.Compile();
            _canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        protected override void Execute(object parameter) => Execute((T)parameter);

        protected override bool CanExecute(object parameter) => CanExecute((T)parameter);
    }

    internal sealed class PropertyObserver
    {
        private readonly MemberInfo _member;
        private readonly PropertyObserver _next;
        private readonly Action _onChanged;
        private INotifyPropertyChanged _source;

        private PropertyObserver(MemberInfo member, PropertyObserver next, Action onChanged)
        {
            _member = member;
            _next = next;
            _onChanged = onChanged;
        }

        public static void Observe(Expression body, Action onChanged)
        {
            PropertyObserver head = null;
            Expression current = body;
            while (current is MemberExpression member)
            {
                head = new PropertyObserver(member.Member, head, onChanged);
                current = member.Expression;
            }

            if (head == null || !(current is ConstantExpression root))
            {
                throw new NotSupportedException("Only a property path from a constant is supported, e.g. () => Property or () => Model.Property.");
            }

            head.Attach(root.Value);
        }

        private void Attach(object owner)
        {
            if (_source != null)
            {
                _source.PropertyChanged -= OnPropertyChanged;
            }

            _source = owner as INotifyPropertyChanged;
            if (_source != null)
            {
                _source.PropertyChanged += OnPropertyChanged;
            }

            _next?.Attach(Read(owner));
        }

        private object Read(object owner)
        {
            if (owner == null)
            {
                return null;
            }

            return _member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)_member).GetValue(owner);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _member.Name)
            {
                _next?.Attach(Read(sender));
                _onChanged();
            }
        }
    }
}
