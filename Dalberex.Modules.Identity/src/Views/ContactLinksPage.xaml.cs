/*
 * Keeps each contact-link button on the page in step with whether its view model command can run,
 * by passing each command's CanExecute stream to ToggleVisibility along with one shared inactive
 * opacity. All five subscriptions are disposed through ViewBindings.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ContactLinksPage : ReactiveContentPage<ContactLinksPageViewModel>
    {
        public ContactLinksPage()
        {
            // Must run first, since it assigns the named buttons that the subscriptions below use.
            InitializeComponent();

            // Read once and shared by all buttons; the cast throws if the resource is missing or
            // is not a double.
            double inactiveOpacity = (Double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) shows the button as usable before any CanExecute value arrives, and
            // DistinctUntilChanged skips repeated values.
            this.WhenAnyObservable(x => x.ViewModel.CallUsCommand.CanExecute)
                .StartWith(true).DistinctUntilChanged()
                .Subscribe(canExecute => CallUsButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.GoToWhatsAppCommand.CanExecute)
                .StartWith(true).DistinctUntilChanged()
                .Subscribe(canExecute => GoToWhatsAppButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.GoToTelegramCommand.CanExecute)
                .StartWith(true).DistinctUntilChanged()
                .Subscribe(canExecute => GoToTelegramButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.GoToFacebookCommand.CanExecute)
                .StartWith(true).DistinctUntilChanged()
                .Subscribe(canExecute => GoToFacebookButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // Same pattern as above.
            this.WhenAnyObservable(x => x.ViewModel.GoToInstagramCommand.CanExecute)
                .StartWith(true).DistinctUntilChanged()
                .Subscribe(canExecute => GoToInstagramButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}
