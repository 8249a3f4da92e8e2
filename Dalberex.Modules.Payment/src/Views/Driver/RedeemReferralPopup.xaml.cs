/*
 * Dims the popup's how-it-works button whenever the view model's command cannot execute, driving
 * the button's opacity from the command's availability stream.
 */
using System;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.ViewModels.Driver;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class RedeemReferralPopup : ReactivePopUpPage<RedeemReferralPopupViewModel>
    {
        public RedeemReferralPopup()
        {
            InitializeComponent();

            // The app-wide resource must exist and hold a double, or this cast throws.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) keeps the button fully opaque until the command reports, and
            // DistinctUntilChanged skips repeated values.
            this.WhenAnyObservable(x => x.ViewModel.GoToHowItWorksCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    GoToHowItWorksButton.Opacity = canExecute ? 1 : inactiveOpacity;
                });
        }
    }
}
