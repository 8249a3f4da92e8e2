/*
 * Builds the page's interior-inspection block in code: a list of interior issues, shown only when
 * the view model reports issues, followed by buttons wired to the add-issue and pick-up commands.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    using View = Xamarin.Forms.View;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverPickUpPage : ContentPage
    {

        /// <summary>
        /// Each call returns a new layout that is not attached to the page, so the caller must
        /// place it.
        /// </summary>
        private View CreateInteriorInspectionSection()
        {
            var interiorIssues = new CollectionView();
            // Because nameof supplies only the property name, every binding path here resolves
            // against the BindingContext the views inherit from their parent. No BindingContext is
            // set in this method.
            interiorIssues.SetBinding(ItemsView.ItemsSourceProperty, nameof(DriverPickUpPageViewModel.InteriorInspectionIssues));
            interiorIssues.SetBinding(IsVisibleProperty, nameof(DriverPickUpPageViewModel.IsThereInteriorIssues));

            var addInteriorIssueButton = new Button();
            addInteriorIssueButton.SetBinding(Button.CommandProperty, nameof(DriverPickUpPageViewModel.AddInteriorIssueCommand));

            var pickUpCarButton = new Button();
            pickUpCarButton.SetBinding(Button.CommandProperty, nameof(DriverPickUpPageViewModel.PickUpCarCommand));

            return new StackLayout
            {
                Children =
                {
                    interiorIssues,
                    addInteriorIssueButton,
                    pickUpCarButton
                }
            };
        }
    }
}
