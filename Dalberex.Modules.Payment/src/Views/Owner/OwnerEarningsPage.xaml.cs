/*
 * Page that picks an arrow image and one of two expected-earning layouts from the current
 * culture's text direction, and reloads its view model's data each time it appears. On appearing
 * it subscribes to a messaging-center message, then sends that message itself so the first load
 * runs at once. Any later send of the same message reloads the data while the page is shown.
 * Unsubscribing on disappearing stops these reloads.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Payment.ViewModels.Owner;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Owner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerEarningsPage : TabbedContentPage
    {
        #region Properties
        public string RtlImage { get; set; } = "back.png";

        public string LtrImage { get; set; } = "forward.png";
        #endregion

        public OwnerEarningsPage(ICultureManager cultureManager)
        {
            InitializeComponent();

            // Right-to-left cultures get RtlImage ("back.png") and the Ar stack; other cultures
            // get LtrImage and the En stack, so exactly one stack is visible.
            ExpectedEarningImage.Source =
                cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? RtlImage : LtrImage;
            ArExpectedEarningStack.IsVisible = cultureManager.CurrentCulture.TextInfo.IsRightToLeft;
            EnExpectedEarningStack.IsVisible = !cultureManager.CurrentCulture.TextInfo.IsRightToLeft;
        }

        #region Overridden Methods
        protected override void OnAppearing()
        {
            // The subscription must be registered before the Send below, or that first message
            // would reach no handler.
            MessagingCenter.Subscribe<object>(this, "OnTabIndexChangedToOwnerEarningsPage",
                async (s) =>
                {
                    var viewModel = BindingContext as OwnerEarningsPageViewModel;

                    try
                    {
                        viewModel.ShowLoading(null);
                        await viewModel.LoadData();
                    }
                    catch (System.Exception e)
                    {
                        // The loading indicator is hidden here only when LoadData throws.
                        viewModel.HideLoading();
                        ExceptionsHandler.Handle(e, viewModel.NavigationService, viewModel.PageDialogService);
                    }
                });

            base.OnAppearing();
            MessagingCenter.Send<object>(this, "OnTabIndexChangedToOwnerEarningsPage");
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<object>(this, "OnTabIndexChangedToOwnerEarningsPage");
            base.OnDisappearing();
        }
        #endregion
    }
}
