/*
 * Binds the booking review page's controls to its view model through two override hooks. The
 * validation hook derives the selected km package's extra kilometres and the already-clicked flag
 * from view model state. It also shows or dims four buttons using a single command's CanExecute
 * stream. The commands hook pushes view model values into the caution label, the summary view, the
 * payment label and three button commands. Each subscription in that hook is added to the supplied
 * CompositeDisposable.
 */
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI;
using Syncfusion.XForms.Buttons;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BookingReviewPage : ReactiveContentPage<BookingReviewPageViewModel>
    {
        #region methods

        #region overrided

        protected override void SubscribeToValidationRules(ViewModelBase viewModel, CompositeDisposable disposable)
        {
            if (viewModel is BookingReviewPageViewModel vm)
            {
                // Passed as the inactive-opacity argument to each of the four ToggleVisibility
                // calls below.
                var inactiveOpacity = .2;

                // Checking the flag writes 100 into ExtraKm and clearing it writes 0. The Where
                // guard lets the subscriber rely on SelectedKmPackage being set.
                this.WhenAnyValue(_ => vm.IsExtraKmPackageSelected)
                    .Where(_ => vm.SelectedKmPackage is not null)
                    .Subscribe(_ => vm.SelectedKmPackage!.ExtraKm = vm.IsExtraKmPackageSelected ? 100 : 0);

                // This re-runs whenever the flag or the selected package changes. It sets the
                // clicked flag to true for any KmPackage value other than Undefined.
                this.WhenAnyValue(_ => vm.IsExtraKmPackageSelected, _ => vm.SelectedKmPackage)
                    .Where(_ => vm.SelectedKmPackage is not null)
                    .Subscribe(_ => vm.IsOpenKmPackagesCommandAlreadyClicked = vm.SelectedKmPackage!.KmPackage != Common.Enums.Booking.KmPackage.Undefined);

                // All four buttons follow this one command's CanExecute stream, so they are
                // enabled or dimmed together.
                vm.OpenKmPackagesCommand.CanExecute
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ChangePickUpLocationButton, canExecute, inactiveOpacity));

                vm.OpenKmPackagesCommand.CanExecute
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ChangeDropOffLocationButton, canExecute, inactiveOpacity));

                vm.OpenKmPackagesCommand.CanExecute
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(OpenKmPackagesAltButton, canExecute, inactiveOpacity));

                vm.OpenKmPackagesCommand.CanExecute
                    .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ChangePaymentMethodButton, canExecute, inactiveOpacity));
            }
        }

        protected override void SubscribeToCommands(ViewModelBase viewModel, CompositeDisposable disposable)
        {
            if (viewModel is BookingReviewPageViewModel vm)
            {
                // Item1 is the label's current text and Item2 is the caution text.
                // RegisterHyperLinks gets both and runs again whenever either changes.
                this.WhenAnyValue(_ => _.BookingCautionLabel.Text, _ => vm.CautionText)
                    .NotNull()
                    .Subscribe(list => BookingCautionLabel.RegisterHyperLinks(list?.Item1, list?.Item2))
                    .DisposeWith(disposable);

                // Item3 is unwrapped to its Value before it is handed over, so the summary view
                // gets the invoices' current value and not the wrapper.
                this.WhenAnyValue(_ => _.BookSummaryView.Item, _ => vm.InvoiceTitleValue, _ => vm.ExpectedBookingInvoices)
                    .NotNull()
                    .Subscribe(list => BookSummaryView.RegisterDetails(list?.Item1, list?.Item2, list?.Item3?.Value))
                    .DisposeWith(disposable);

                // Watching the button's own Command as well means the view model command is
                // assigned again if the button's command is replaced.
                this.WhenAnyValue(_ => _.ChangePaymentMethodButton.Command, _ => vm.ChangePaymentMethodCommand)
                    .NotNull()
                    .Subscribe(list => ChangePaymentMethodButton.Command = list?.Item2)
                    .DisposeWith(disposable);

                this.WhenAnyValue(_ => _.PaymentMethodLabel.Text, _ => vm.CurrentPaymentText)
                    .NotNull()
                    .Subscribe(list => PaymentMethodLabel.Text = list?.Item2)
                    .DisposeWith(disposable);

                this.WhenAnyValue(_ => _.GoToAddPromoButton.Command, _ => vm.GoToAddPromoCommand)
                    .NotNull()
                    .Subscribe(list => GoToAddPromoButton.Command = list?.Item2)
                    .DisposeWith(disposable);

                this.WhenAnyValue(_ => _.NextStepButton.Command, _ => vm.BookingSubmissionSuccessfulCommand)
                    .NotNull()
                    .Subscribe(list => NextStepButton.Command = list?.Item2)
                    .DisposeWith(disposable);
            }
        }

        #endregion

        #endregion

        #region constructors

        /// <summary>
        /// InitializeComponent creates the named controls that both override hooks use.
        /// </summary>
        public BookingReviewPage()
        {
            InitializeComponent();
        }

        #endregion
    }
}
