// Stand-in for Prism.Forms (Prism 8): view model autowiring and the XAML navigation helpers.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Services.Dialogs.Xaml")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            }
        }
    }
}

namespace Prism.Navigation.Xaml
{
    public static class Navigation
    {
        public static readonly BindableProperty NavigationServiceProperty =
            BindableProperty.CreateAttached("NavigationService", typeof(INavigationService), typeof(Navigation), null);

        public static INavigationService GetNavigationService(Page page)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (page.GetValue(NavigationServiceProperty) is INavigationService navigationService)
            {
                return navigationService;
            }

            navigationService = (INavigationService)ContainerLocator.Container.Resolve(typeof(INavigationService), PrismApplicationBase.NavigationServiceName);
            if (navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
            }

            page.SetValue(NavigationServiceProperty, navigationService);
            return navigationService;
        }

        public static void SetNavigationService(Page page, INavigationService navigationService) => page.SetValue(NavigationServiceProperty, navigationService);
    }

    public abstract class NavigationExtensionBase : BindableObject, IMarkupExtension<ICommand>, ICommand
    {
        private bool _isNavigating;

        public event EventHandler CanExecuteChanged;

        public bool Animated { get; set; } = true;

        public bool? UseModalNavigation { get; set; }

        protected Element TargetElement { get; set; }

        public bool CanExecute(object parameter) => !_isNavigating;

        /// <summary>
        /// Any argument that is not already INavigationParameters becomes null here, where Prism
        /// converts it into navigation parameters. An exception from HandleNavigation also leaves
        /// this async void method uncaught, where Prism catches and logs it.
        /// </summary>
        public async void Execute(object parameter)
        {
            Page page = FindPage(TargetElement);
            if (page == null)
            {
                return;
            }

            _isNavigating = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await HandleNavigation(parameter as INavigationParameters, Navigation.GetNavigationService(page));
            }
            finally
            {
                _isNavigating = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IProvideValueTarget)) is IProvideValueTarget target)
            {
                TargetElement = target.TargetObject as Element;
            }

            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        protected abstract Task HandleNavigation(INavigationParameters parameters, INavigationService navigationService);

        private static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return element as Page ?? PageUtilities.GetCurrentPage(Application.Current?.MainPage);
        }
    }

    [ContentProperty(nameof(GoBackType))]
    public class GoBackExtension : NavigationExtensionBase
    {
        public string GoBackType { get; set; }

        protected override Task HandleNavigation(INavigationParameters parameters, INavigationService navigationService)
        {
            // GoBackType is a plain string in this stub, unlike Prism's enum. Only the exact text
            // "ToRoot" goes back to the root; any other value, null included, goes back one page.
            return GoBackType == "ToRoot"
                ? navigationService.GoBackToRootAsync(parameters)
                : navigationService.GoBackAsync(parameters, UseModalNavigation, Animated);
        }
    }
}

namespace Prism.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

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

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            _eventInfo = bindable.GetType().GetRuntimeEvents().FirstOrDefault(e => e.Name == EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event named {EventName} on {bindable.GetType().Name}.");
            MethodInfo method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            _handler = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            // With no CommandParameter, this stub passes the raw event args to the command. Prism
            // passes null in that case unless an event-args converter or parameter path supplies a
            // value.
            object parameter = CommandParameter ?? eventArgs;
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }

    public interface IPageBehaviorFactory
    {
        void ApplyPageBehaviors(Page page);
    }

    public class PageBehaviorFactory : IPageBehaviorFactory
    {
        /// <summary>
        /// Only NavigationPage and TabbedPage get behaviors in this stub. Prism's factory also
        /// attaches lifecycle and scope behaviors to every page it navigates to.
        /// </summary>
        public virtual void ApplyPageBehaviors(Page page)
        {
            if (page is NavigationPage && !page.Behaviors.OfType<NavigationPageSystemGoBackBehavior>().Any())
            {
                page.Behaviors.Add(new NavigationPageSystemGoBackBehavior());
            }

            if (page is TabbedPage && !page.Behaviors.OfType<TabbedPageActiveAwareBehavior>().Any())
            {
                page.Behaviors.Add(new TabbedPageActiveAwareBehavior());
            }
        }
    }

    public class NavigationPageSystemGoBackBehavior : BehaviorBase<NavigationPage>
    {
        protected override void OnAttachedTo(NavigationPage bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Popped += OnPopped;
        }

        protected override void OnDetachingFrom(NavigationPage bindable)
        {
            bindable.Popped -= OnPopped;
            base.OnDetachingFrom(bindable);
        }

        private void OnPopped(object sender, NavigationEventArgs e)
        {
            if (PageNavigationService.NavigationSource != PageNavigationSource.Device)
            {
                return;
            }

            NavigationParameters parameters = UriParsingHelper.GetSegmentParameters(null, null, NavigationMode.Back);
            PageUtilities.OnNavigatedFrom(e.Page, parameters);
            PageUtilities.OnNavigatedTo(((NavigationPage)sender).CurrentPage, parameters);
            PageUtilities.DestroyPage(e.Page);
        }
    }

    public class TabbedPageActiveAwareBehavior : BehaviorBase<TabbedPage>
    {
        private Page _lastSelectedPage;

        protected override void OnAttachedTo(TabbedPage bindable)
        {
            base.OnAttachedTo(bindable);
            _lastSelectedPage = bindable.CurrentPage;
            bindable.CurrentPageChanged += OnCurrentPageChanged;
        }

        protected override void OnDetachingFrom(TabbedPage bindable)
        {
            bindable.CurrentPageChanged -= OnCurrentPageChanged;
            _lastSelectedPage = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnCurrentPageChanged(object sender, EventArgs e)
        {
            Page current = ((TabbedPage)sender).CurrentPage;
            if (_lastSelectedPage != null && _lastSelectedPage != current)
            {
                PageUtilities.SetIsActive(_lastSelectedPage, false);
            }

            _lastSelectedPage = current;
            if (current != null)
            {
                PageUtilities.SetIsActive(current, true);
            }
        }
    }
}

namespace Prism.Services.Dialogs.Xaml
{
    public static class DialogLayout
    {
        /// <summary>
        /// The stub DialogService never reads this value, so dialogs are not sized by it, unlike
        /// Prism, which sizes the dialog's width relative to the page.
        /// </summary>
        public static readonly BindableProperty RelativeWidthRequestProperty =
            BindableProperty.CreateAttached("RelativeWidthRequest", typeof(double), typeof(DialogLayout), 0d);

        public static readonly BindableProperty CloseOnBackgroundTappedProperty =
            BindableProperty.CreateAttached("CloseOnBackgroundTapped", typeof(bool), typeof(DialogLayout), false);

        public static double GetRelativeWidthRequest(BindableObject bindable) => (double)bindable.GetValue(RelativeWidthRequestProperty);

        public static void SetRelativeWidthRequest(BindableObject bindable, double value) => bindable.SetValue(RelativeWidthRequestProperty, value);

        public static bool GetCloseOnBackgroundTapped(BindableObject bindable) => (bool)bindable.GetValue(CloseOnBackgroundTappedProperty);

        public static void SetCloseOnBackgroundTapped(BindableObject bindable, bool value) => bindable.SetValue(CloseOnBackgroundTappedProperty, value);
    }
}
