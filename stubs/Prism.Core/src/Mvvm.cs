// Stand-in for Prism.Core (Prism 8): BindableBase and the view-to-view-model map.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeMap = new Dictionary<string, Type>();
        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory)
        {
            _defaultViewModelFactory = factory;
        }

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (_typeMap)
            {
                _typeMap[viewTypeName] = viewModelType;
            }
        }

        public static Type GetViewModelType(Type viewType)
        {
            lock (_typeMap)
            {
                if (_typeMap.TryGetValue(viewType.ToString(), out Type registered))
                {
                    return registered;
                }
            }

            // The rule that maps a view name to a view-model name is fixed in this stub, whereas
            // Prism lets it be replaced through
            // ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver.
            string viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            string suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}{1}, {2}", viewName, suffix, viewType.Assembly.FullName));
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            Type viewModelType = GetViewModelType(view.GetType());
            if (viewModelType != null)
            {
                setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
            }
        }
    }
}
