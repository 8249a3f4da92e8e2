/*
 * Base pages and views that keep a typed ReactiveUI ViewModel and the Xamarin.Forms BindingContext
 * in step, plus popup and tabbed variants. Setting BindingContext copies it into ViewModel when
 * the type matches, and setting a non-null ViewModel copies it back into BindingContext. Pages
 * raise Activated and Deactivated from OnAppearing and OnDisappearing, and Destroy disposes
 * whatever subclasses added to ViewBindings. Tab pages switch their icon between SelectedIcon and
 * UnSelectedIcon by listening to their TabbedPage parent. Result popups route back-button and
 * background dismissal through the view model's DismissAction.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Prism.Navigation;
using ReactiveUI;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Core.FE.XAM.Pages.Abstractions.Interfaces
{
    public interface IResultPageViewModel<TResult>
    {
        /// <summary>
        /// A result popup invokes this with default(TResult) on back button or background tap. The
        /// popup clears it before invoking it, so each assignment fires at most once.
        /// </summary>
        Func<TResult, Task> DismissAction { get; set; }
    }
}

namespace Core.FE.XAM.Pages.Reactive
{
    internal static class ReactiveView
    {
        /// <summary>
        /// Builds the ViewModel bindable property shared by the page and view classes.
        /// OnBindingContextChanged sets ViewModel, which calls back into this handler; the
        /// ReferenceEquals check sees that the context already holds the value and does not set it
        /// again, which ends the loop.
        /// </summary>
        public static BindableProperty ViewModelProperty<TView, TViewModel>() where TView : BindableObject =>
            BindableProperty.Create("ViewModel", typeof(TViewModel), typeof(TView), default(TViewModel), BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // A null ViewModel does not clear BindingContext.
                    if (newValue != null && !ReferenceEquals(bindable.BindingContext, newValue))
                    {
                        bindable.BindingContext = newValue;
                    }
                });
    }

    /// <summary>
    /// Through IDestructible, Prism can call Destroy when the page is removed from navigation.
    /// </summary>
    public class ReactiveContentPage<TViewModel> : ContentPage, IViewFor<TViewModel>, IDestructible, ICanActivate where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = ReactiveView.ViewModelProperty<ReactiveContentPage<TViewModel>, TViewModel>();

        private readonly Subject<Unit> _activated = new Subject<Unit>();
        private readonly Subject<Unit> _deactivated = new Subject<Unit>();

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public IObservable<Unit> Activated => _activated;

        public IObservable<Unit> Deactivated => _deactivated;

        /// <summary>
        /// Subclasses add binding subscriptions here; Destroy disposes them together.
        /// </summary>
        protected CompositeDisposable ViewBindings { get; } = new CompositeDisposable();

        public System.Windows.Input.ICommand OnAppearingCommand { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context of another type makes ViewModel null, and the context stays as it is
            // because the callback ignores null.
            ViewModel = BindingContext as TViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _activated.OnNext(Unit.Default);
            // Activated fires first. The command then runs only if it is set and CanExecute(null)
            // returns true.
            if (OnAppearingCommand?.CanExecute(null) == true)
            {
                OnAppearingCommand.Execute(null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deactivated.OnNext(Unit.Default);
        }

        /// <summary>
        /// Once the CompositeDisposable is disposed, anything added to ViewBindings later is
        /// disposed at once.
        /// </summary>
        public virtual void Destroy() => ViewBindings.Dispose();
    }

    public class ReactiveTabbedContentPage<TViewModel> : ReactiveContentPage<TViewModel> where TViewModel : class
    {
        private TabbedPage _tabbedParent;

        public string SelectedIcon { get; set; }

        public string UnSelectedIcon { get; set; }

        /// <summary>
        /// Unhooks from the old TabbedPage before hooking the new parent, so a moved page stops
        /// reacting to its former tab bar. A parent that is not a TabbedPage leaves the page
        /// unhooked.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (_tabbedParent != null)
            {
                _tabbedParent.CurrentPageChanged -= OnCurrentPageChanged;
            }

            _tabbedParent = Parent as TabbedPage;
            if (_tabbedParent != null)
            {
                _tabbedParent.CurrentPageChanged += OnCurrentPageChanged;
            }

            UpdateIcon();
        }

        /// <summary>
        /// Lets a subclass reapply the icon after setting SelectedIcon or UnSelectedIcon, since
        /// those properties raise no change notification.
        /// </summary>
        protected void WireUpReactiveTabbedContentPage() => UpdateIcon();

        private void OnCurrentPageChanged(object sender, System.EventArgs e) => UpdateIcon();

        private void UpdateIcon()
        {
            // With no tabbed parent the comparison is false, so UnSelectedIcon is chosen.
            string icon = _tabbedParent?.CurrentPage == this ? SelectedIcon : UnSelectedIcon;
            // An empty icon leaves the current IconImageSource unchanged; a non-empty string is
            // converted implicitly to a file image source.
            if (!string.IsNullOrEmpty(icon))
            {
                IconImageSource = icon;
            }
        }
    }

    /// <summary>
    /// Uses the same binding scheme as the pages but has no activation signals and no Destroy;
    /// nothing in this class disposes ViewBindings.
    /// </summary>
    public class ReactiveContentView<TViewModel> : Xamarin.Forms.ContentView, IViewFor<TViewModel> where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = ReactiveView.ViewModelProperty<ReactiveContentView<TViewModel>, TViewModel>();

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected CompositeDisposable ViewBindings { get; } = new CompositeDisposable();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }

    /// <summary>
    /// Popup counterpart of ReactiveContentPage for Rg.Plugins.Popup pages; it has no
    /// OnAppearingCommand.
    /// </summary>
    public class ReactivePopUpPage<TViewModel> : PopupPage, IViewFor<TViewModel>, IDestructible, ICanActivate where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = ReactiveView.ViewModelProperty<ReactivePopUpPage<TViewModel>, TViewModel>();

        private readonly Subject<Unit> _activated = new Subject<Unit>();
        private readonly Subject<Unit> _deactivated = new Subject<Unit>();

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        public IObservable<Unit> Activated => _activated;

        public IObservable<Unit> Deactivated => _deactivated;

        protected CompositeDisposable ViewBindings { get; } = new CompositeDisposable();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _activated.OnNext(Unit.Default);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deactivated.OnNext(Unit.Default);
        }

        public virtual void Destroy() => ViewBindings.Dispose();
    }

    public class ReactiveResultPopUpPage<TViewModel, TResult> : ReactivePopUpPage<TViewModel> where TViewModel : class, IResultPageViewModel<TResult>
    {
        /// <summary>
        /// Dismiss runs only when the base handler returns true. If a DismissAction then ran, the
        /// result is false and the action takes over closing.
        /// </summary>
        protected override bool OnBackgroundClicked() => base.OnBackgroundClicked() && !Dismiss();

        /// <summary>
        /// If a DismissAction ran, this returns true without calling the base handler; otherwise
        /// the base handler decides.
        /// </summary>
        protected override bool OnBackButtonPressed() => Dismiss() || base.OnBackButtonPressed();

        private bool Dismiss()
        {
            Func<TResult, Task> dismissAction = ViewModel?.DismissAction;
            if (dismissAction == null)
            {
                return false;
            }

            // Cleared before the call, so a second tap or back press while the action is running
            // falls through to the default handling.
            ViewModel.DismissAction = null;
            // The returned task is not awaited: Dismiss reports true at once and the action
            // completes on its own.
            _ = dismissAction(default);
            return true;
        }
    }
}

namespace Core.FE.XAM.Pages
{
    /// <summary>
    /// Children declared in XAML go straight into an internal Grid that serves as the page content,
    /// so they overlap in one cell unless given rows or columns.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class TabbedContentPage : ContentPage
    {
        public static readonly BindableProperty TitleSegmentProperty = BindableProperty.Create(nameof(TitleSegment), typeof(View), typeof(TabbedContentPage), null,
            propertyChanged: (bindable, oldValue, newValue) => NavigationPage.SetTitleView(bindable, (View)newValue));

        private readonly Grid _children = new Grid();
        private TabbedPage _tabbedParent;

        public TabbedContentPage()
        {
            Content = _children;
        }

        /// <summary>
        /// This is the Grid's live collection, so changes to it change the page content directly.
        /// </summary>
        public IList<View> Children => _children.Children;

        public View TitleSegment
        {
            get => (View)GetValue(TitleSegmentProperty);
            set => SetValue(TitleSegmentProperty, value);
        }

        public string SelectedIcon { get; set; }

        public string UnSelectedIcon { get; set; }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (_tabbedParent != null)
            {
                _tabbedParent.CurrentPageChanged -= OnCurrentPageChanged;
            }

            _tabbedParent = Parent as TabbedPage;
            if (_tabbedParent != null)
            {
                _tabbedParent.CurrentPageChanged += OnCurrentPageChanged;
            }

            // Applies the correct icon immediately on attach, in the same way as
            // ReactiveTabbedContentPage.
            OnCurrentPageChanged(this, System.EventArgs.Empty);
        }

        private void OnCurrentPageChanged(object sender, System.EventArgs e)
        {
            string icon = _tabbedParent?.CurrentPage == this ? SelectedIcon : UnSelectedIcon;
            if (!string.IsNullOrEmpty(icon))
            {
                IconImageSource = icon;
            }
        }
    }
}
