/*
 * Supplies the vehicle details page with its bindings and data templates, each from a static
 * factory that returns a new instance on every call, so controls never share a binding object.
 * Binding paths are built with nameof against the view model, so renaming a property there breaks
 * the build instead of failing silently at runtime. Each template creates its views only when the
 * hosting control instantiates it.
 */
using Dalberex.Modules.Vehicle.ViewModels;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    using MyVehicle = Dalberex.Modules.Vehicle.Models.MyVehicle.MyVehicle;
    public sealed partial class VehicleDetailsPage : ContentPage
    {
        // bindings against VehicleDetailsPageViewModel
        private static Binding IsFeaturesEmptyBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.IsFeaturesEmpty));

        /// <summary>
        /// The dotted path reads Accessories from whatever Vehicle the view model currently holds,
        /// and it follows a replaced Vehicle.
        /// </summary>
        private static Binding AccessoriesBinding() =>
            new Binding($"{nameof(VehicleDetailsPageViewModel.Vehicle)}.{nameof(MyVehicle.Accessories)}");

        private static Binding IsAccessoriesEmptyBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.IsAccessoriesEmpty));

        /// <summary>
        /// Commands are bound OneWay, so the control reads the command from the view model and
        /// never pushes a value back.
        /// </summary>
        private static Binding DeleteCommandBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.DeleteVehicleCommand), BindingMode.OneWay);

        private static Binding ReviewsCountBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.ReviewsCount));

        private static Binding VehicleRatingsAndReviewsBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.VehicleRatingsAndReviews));

        private static Binding LoadMoreReviewsCommandBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.LoadMoreReviewsCommand), BindingMode.OneWay);

        private static Binding IsEditCarsOverlayVisibleBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.IsEditCarsOverlayVisible));

        private static Binding DismissEditCarsOverlayCommandBinding() =>
            new Binding(nameof(VehicleDetailsPageViewModel.DismissEditCarsOverlayCommand), BindingMode.OneWay);

        private static DataTemplate ViewModelContentTemplate()
        {
            return new DataTemplate(() =>
                {
                    var contentView = new ContentView();
                    // Binding to "." places the bound item itself in Content, so each item must
                    // already be a View to appear.
                    contentView.SetBinding(ContentView.ContentProperty, new Binding("."));
                    return contentView;
                }
            );
        }

        private static DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
                {
                    // The card sets no binding of its own and gets the template's item through the
                    // BindingContext it inherits from the surrounding PancakeView.
                    var reviewCardView = new VehicleReviewCard
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center
                    };

                    // A new framed container is built for each item, with a minimum width of 250.
                    var reviewPancakeView = new PancakeView
                    {
                        MinimumWidthRequest = 250,
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        Padding = 20,
                        CornerRadius = new CornerRadius(5),
                        Border = new Border
                        {
                            Color = Color.FromHex("#36707070"),
                            Thickness = 1
                        },
                        Content = reviewCardView
                    };

                    return reviewPancakeView;
                }
            );
        }
    }
}
