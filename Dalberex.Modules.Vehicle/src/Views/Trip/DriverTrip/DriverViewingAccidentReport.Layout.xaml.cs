/*
 * Builds the read-only accident report page in code rather than markup. Each control is created,
 * then bound by property name to a DriverViewingAccidentReportViewModel member, so every binding
 * resolves against whatever BindingContext the page has. The controls are stacked in a scrolling
 * column, and a busy indicator sits over them in one grid cell.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI.XamForms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    using View = Xamarin.Forms.View;
    using CarouselView = Xamarin.Forms.CarouselView;
    public sealed partial class DriverViewingAccidentReport : ContentPage
    {
        /// <summary>
        /// Keeps the usual InitializeComponent entry point while the tree is built by BuildLayout;
        /// each call creates a fresh tree and replaces Content.
        /// </summary>
        private void InitializeComponent() => BuildLayout();

        private void BuildLayout()
        {
            var busyIndicator = new ActivityIndicator();
            // IsRunning follows IsBusy; the indicator is added to the Grid after the ScrollView,
            // so it draws on top of the form.
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(DriverViewingAccidentReportViewModel.IsBusy));

            var selectedTimeLabel = new Label();
            selectedTimeLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.SelectedTime));

            var branchesLabel = new Label();
            // Branches feeds three controls: this label, branchHeaderLabel and the title of
            // branchPicker.
            branchesLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.Branches));

            var natureOfAccidentLabel = new Label();
            natureOfAccidentLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.NatureOfAccident));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.Description));

            // Disabled so it only displays ReportedToPolice and cannot be toggled from this page.
            var reportedToPoliceCheckBox = new CheckBox { IsEnabled = false };
            reportedToPoliceCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(DriverViewingAccidentReportViewModel.ReportedToPolice));

            var policeReportNumberLabel = new Label();
            // Both the report number and the report image bind visibility to ReportedToPolice, so
            // they hide together when it is false.
            policeReportNumberLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(DriverViewingAccidentReportViewModel.ReportedToPolice));
            policeReportNumberLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.PoliceReportNumber));

            var policeReportImageTap = new TapGestureRecognizer();
            // No CommandParameter is bound, so PoliceReportImageCommand runs with a null parameter
            // when the image is tapped.
            policeReportImageTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DriverViewingAccidentReportViewModel.PoliceReportImageCommand));

            var policeReportImage = new Image { Aspect = Aspect.AspectFill };
            policeReportImage.SetBinding(VisualElement.IsVisibleProperty, nameof(DriverViewingAccidentReportViewModel.ReportedToPolice));
            policeReportImage.SetBinding(Image.SourceProperty, nameof(DriverViewingAccidentReportViewModel.PoliceReportImage));
            policeReportImage.GestureRecognizers.Add(policeReportImageTap);

            var damageImagesTap = new TapGestureRecognizer();
            damageImagesTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DriverViewingAccidentReportViewModel.DamageImageCommand));

            var damageImagesCarousel = new CarouselView();
            damageImagesCarousel.ItemTemplate = new DataTemplate(() =>
            {
                var damageImage = new Image();
                // Each carousel item is one element of DamageImages; its Image value passes
                // through ImageConverter to become the image source.
                damageImage.SetBinding(Image.SourceProperty, nameof(ImageObservable.Image), converter: new ImageConverter());
                return damageImage;
            });
            damageImagesCarousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(DriverViewingAccidentReportViewModel.DamageImages));
            // Position and DamageImageIndex are linked, so the shown slide and the index move
            // together, e.g. index 2 shows the third damage image.
            damageImagesCarousel.SetBinding(CarouselView.PositionProperty, nameof(DriverViewingAccidentReportViewModel.DamageImageIndex));
            // The tap is attached to the whole carousel, not to each item, so DamageImageCommand
            // fires wherever the carousel is tapped.
            damageImagesCarousel.GestureRecognizers.Add(damageImagesTap);

            // Disabled picker that shows the selected ServiceCenter by its Name property.
            var serviceCenterPicker = new Picker { IsEnabled = false, ItemDisplayBinding = new Binding("Name") };
            serviceCenterPicker.SetBinding(Picker.SelectedItemProperty, nameof(DriverViewingAccidentReportViewModel.ServiceCenter));

            var serviceCenterNameEntry = new Entry { IsReadOnly = true };
            // Dotted path reads ServiceCenter.Name; while ServiceCenter is null the entry stays
            // empty.
            serviceCenterNameEntry.SetBinding(Entry.TextProperty, "ServiceCenter.Name");

            var branchHeaderLabel = new Label();
            branchHeaderLabel.SetBinding(Label.TextProperty, nameof(DriverViewingAccidentReportViewModel.Branches));

            var branchPicker = new Picker { IsEnabled = false };
            branchPicker.SetBinding(Picker.TitleProperty, nameof(DriverViewingAccidentReportViewModel.Branches));
            // OneWay so the disabled picker can never write ResolvedServiceCenterBranch back to
            // the view model.
            branchPicker.SetBinding(Picker.SelectedItemProperty, nameof(DriverViewingAccidentReportViewModel.ResolvedServiceCenterBranch), BindingMode.OneWay);

            var branchAddressEntry = new Entry { IsReadOnly = true };
            // Reads the resolved branch's address details through a nested path; any null link
            // leaves the entry empty.
            branchAddressEntry.SetBinding(Entry.TextProperty, "ResolvedServiceCenterBranch.Address.Details");

            var reviewingButton = new Button();
            reviewingButton.SetBinding(Button.CommandProperty, nameof(DriverViewingAccidentReportViewModel.ReviewingCommand));

            // Both Grid children fall in the default single row and column, which is what lets
            // busyIndicator overlay the ScrollView.
            Content = new Grid
            {
                Children =
                {
                    new ScrollView
                    {
                        // Controls appear top to bottom in this order; reordering this list
                        // changes the page layout.
                        Content = new StackLayout
                        {
                            Children =
                            {
                                selectedTimeLabel,
                                branchesLabel,
                                natureOfAccidentLabel,
                                descriptionLabel,
                                reportedToPoliceCheckBox,
                                policeReportNumberLabel,
                                policeReportImage,
                                damageImagesCarousel,
                                serviceCenterPicker,
                                serviceCenterNameEntry,
                                branchHeaderLabel,
                                branchPicker,
                                branchAddressEntry,
                                reviewingButton
                            }
                        }
                    },
                    busyIndicator
                }
            };
        }
    }
}
