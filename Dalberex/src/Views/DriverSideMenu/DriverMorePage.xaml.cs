/*
 * Wires a tabbed driver page to its view model. Each view model property is observed with
 * WhenAnyValue and pushed one way into a named control: mostly button commands, plus visibility
 * flags, the profile image and the user texts. All bindings are created inside WhenActivated and
 * registered on its disposable, so they live only while the page is active and are set up again on
 * each activation. Every binding pairs the wanted property with a viewModel != null selector and
 * then keeps only Item1.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.DriverSideMenu
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverMorePage : Core.FE.XAM.Pages.Reactive.ReactiveTabbedContentPage<ViewModels.DriverSideMenu.DriverMorePageViewModel>
    {
        #region Construction

        public DriverMorePage()
        {
            // InitializeComponent creates the named controls, such as LogoutButton, that the
            // bindings below write to.
            InitializeComponent();

            // Asks a hosting NavigationPage to show its navigation bar for this page.
            NavigationPage.SetHasNavigationBar(this, true);

            // Disposing the passed disposable on deactivation ends every subscription registered
            // with DisposeWith, so each activation starts from a fresh set instead of stacking
            // duplicates.
            this.WhenActivated(disposable =>
            {
                // IsBusy follows the view model both ways. The second selector's
                // result is discarded; only Item1 flows on.
                ViewModel.WhenAnyValue(viewModel => viewModel.IsBusy, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .BindTo(this, page => page.IsBusy)
                    .DisposeWith(disposable);

                // The command passes through WhereTrue before being assigned to the button. The
                // same shape repeats for every navigation button below, each with its own command
                // property.
                ViewModel.WhenAnyValue(viewModel => viewModel.GoToDriverViewSelfCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.DriverPageSelfPromotionButton.Command)
                    .DisposeWith(disposable);

                // Only a false IsGuest passes this filter, and that false is what gets written, so
                // this binding only ever hides the self-promotion button.
                ViewModel.WhenAnyValue(viewModel => viewModel.IsGuest, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .Where(tuple => !tuple)
                    .BindTo(this, page => page.DriverPageSelfPromotionButton.IsVisible)
                    .DisposeWith(disposable);

                // No filter here, so every profile picture value, null included, reaches the
                // image's Source.
                ViewModel.WhenAnyValue(viewModel => viewModel.ProfilePictureImage, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .BindTo(this, page => page.ProfileImage.Source)
                    .DisposeWith(disposable);

                // This is the opposite filter to the self-promotion binding: only a true IsGuest
                // passes, so this binding only ever sets the profile image visible.
                ViewModel.WhenAnyValue(viewModel => viewModel.IsGuest, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .Where(tuple => tuple)
                    .BindTo(this, page => page.ProfileImage.IsVisible)
                    .DisposeWith(disposable);

                // Username and PhoneNumber are unfiltered, so each change, including to null, is
                // written straight into the label text.
                ViewModel.WhenAnyValue(viewModel => viewModel.Username, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .BindTo(this, page => page.Username.Text)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.PhoneNumber, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .BindTo(this, page => page.UserPhoneNumber.Text)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToProfileCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.ProfileInformationButton.Command)
                    .DisposeWith(disposable);

                // IsDocumentExpired goes through WhereTrue before reaching the warning's
                // IsVisible, just as the commands do.
                ViewModel.WhenAnyValue(viewModel => viewModel.IsDocumentExpired, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.MissingDocumentWarning.IsVisible)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToPaymentMethodsCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.PaymentMethodsButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToTripsHistoryCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.TripsHistoryButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToFavoriteVehiclesCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.FavoriteVehiclesButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToPromotionsAndGiftsCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.PromotionsAndGiftsButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToContactUsCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.ContactUsButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.SwitchAccountCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.SwitchAccountButton.Command)
                    .DisposeWith(disposable);

                // This uses the same filter as the profile image: a true IsGuest makes the
                // switch-account button visible, and a false one leaves IsVisible untouched.
                ViewModel.WhenAnyValue(viewModel => viewModel.IsGuest, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .Where(tuple => tuple)
                    .BindTo(this, page => page.SwitchAccountButton.IsVisible)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToHowItWorksCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.HowItWorksButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToLegalContractsCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.LegalContractsButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.GoToTermsAndConditionsCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.TermsAndConditionsButton.Command)
                    .DisposeWith(disposable);

                ViewModel.WhenAnyValue(viewModel => viewModel.ChangeLanguageCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.ChangeLanguageButton.Command)
                    .DisposeWith(disposable);

                // The bindings are independent of each other, so adding a button means one more
                // block of this shape with its own DisposeWith. Leaving out DisposeWith keeps the
                // subscription alive past deactivation.
                ViewModel.WhenAnyValue(viewModel => viewModel.LogoutCommand, viewModel => viewModel != null)
                    .Select(tuple => tuple.Item1)
                    .WhereTrue()
                    .BindTo(this, page => page.LogoutButton.Command)
                    .DisposeWith(disposable);
            });
        }
        #endregion
    }
}
