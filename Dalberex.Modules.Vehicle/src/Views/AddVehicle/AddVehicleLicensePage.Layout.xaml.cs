/*
 * Builds the license step's view tree in code: a header with back and finish-later buttons over a
 * scrolling form of pickers, entries and tappable capture images, all bound by property name to
 * the page's view model. Event-to-command behaviors run validation commands, and the helper
 * methods build repeated pieces.
 */
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using LicensePageMode = Dalberex.Modules.Vehicle.ViewModels.AddVehicleLicensePageMode;

    public sealed partial class AddVehicleLicensePage : ContentPage
    {

        private void InitializeComponent()
        {
            var backButton = new ImageButton { HorizontalOptions = LayoutOptions.Start };
            backButton.SetBinding(ImageButton.CommandProperty, nameof(AddVehicleLicensePageViewModel.GoBackCommand));

            var finishLaterButton = new Button { HorizontalOptions = LayoutOptions.EndAndExpand };
            finishLaterButton.SetBinding(Button.CommandProperty, nameof(AddVehicleLicensePageViewModel.FinishLaterCommand));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { backButton, finishLaterButton }
            };

            var cityPicker = new Picker { StyleId = "CityPicker", ItemDisplayBinding = new Binding(nameof(City.Name)) };
            cityPicker.SetBinding(Picker.ItemsSourceProperty, nameof(AddVehicleLicensePageViewModel.Cities));
            cityPicker.SetBinding(Picker.SelectedItemProperty, nameof(AddVehicleLicensePageViewModel.SelectedCity), BindingMode.TwoWay);
            cityPicker.Behaviors.Add(CreateValidationBehavior("SelectedIndexChanged", nameof(AddVehicleLicensePageViewModel.ValidateCityCommand)));
            var cityError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.SelectedCityName));

            var expiryDatePicker = new DatePicker { StyleId = "ExpiryDatePicker", Format = "dd/MM/yyyy" };
            expiryDatePicker.SetBinding(DatePicker.DateProperty, nameof(AddVehicleLicensePageViewModel.SelectedExpiryDate), BindingMode.TwoWay);
            expiryDatePicker.Behaviors.Add(CreateValidationBehavior("DateSelected", nameof(AddVehicleLicensePageViewModel.SelectDateCommand)));
            expiryDatePicker.Behaviors.Add(CreateValidationBehavior("DateSelected", nameof(AddVehicleLicensePageViewModel.ValidateExpiryDateCommand)));
            var expiryDateError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.ExpiryDateValue));

            var licenseNumberEntry = new Entry();
            licenseNumberEntry.Behaviors.Add(CreateValidationBehavior("Unfocused", nameof(AddVehicleLicensePageViewModel.ValidateLicenseNumberCommand)));
            licenseNumberEntry.SetBinding(Entry.TextProperty, nameof(AddVehicleLicensePageViewModel.LicenseNumber) + ".Value", BindingMode.TwoWay);
            licenseNumberEntry.Behaviors.Add(CreateValidationBehavior("TextChanged", nameof(AddVehicleLicensePageViewModel.ValidateLicenseNumberCommand)));
            var licenseNumberError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.LicenseNumber));

            var chassisNumberEntry = new Entry();
            chassisNumberEntry.Behaviors.Add(CreateValidationBehavior("Unfocused", nameof(AddVehicleLicensePageViewModel.ValidateChassisNumberCommand)));
            chassisNumberEntry.SetBinding(Entry.TextProperty, nameof(AddVehicleLicensePageViewModel.ChassisNumber) + ".Value", BindingMode.TwoWay);
            chassisNumberEntry.Behaviors.Add(CreateValidationBehavior("TextChanged", nameof(AddVehicleLicensePageViewModel.ValidateChassisNumberCommand)));
            var chassisNumberError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.ChassisNumber));

            var licenseOwnerPicker = new Picker { StyleId = "LicenseOwnerPicker", ItemDisplayBinding = new Binding(nameof(BaseLookup.Name)) };
            licenseOwnerPicker.SetBinding(Picker.ItemsSourceProperty, nameof(AddVehicleLicensePageViewModel.CarLicenseOwnerOptions));
            licenseOwnerPicker.SetBinding(Picker.SelectedIndexProperty, nameof(AddVehicleLicensePageViewModel.CarLicenseOwnerOptionsIndex), BindingMode.TwoWay);
            licenseOwnerPicker.Behaviors.Add(CreateValidationBehavior("SelectedIndexChanged", nameof(AddVehicleLicensePageViewModel.ValidateCarLicenseOwnerCommand)));
            var licenseOwnerError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.SelectedCarOwnerLicenseOption));

            var documentsMandatoryMark = new Label { Text = "*" };
            documentsMandatoryMark.SetBinding(VisualElement.IsVisibleProperty, nameof(AddVehicleLicensePageViewModel.ShouldMandatoryDocuments));

            var frontLicenseMandatoryMark = new Label { Text = "*" };
            frontLicenseMandatoryMark.SetBinding(VisualElement.IsVisibleProperty, nameof(AddVehicleLicensePageViewModel.ShouldMandatoryDocuments));

            var frontLicenseImage = new Image { StyleId = "FrontLicenseImage", Aspect = Aspect.AspectFill, HeightRequest = 160 };
            var captureFrontLicenseTap = new TapGestureRecognizer();
            captureFrontLicenseTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AddVehicleLicensePageViewModel.CaptureFrontLicenseCommand));
            frontLicenseImage.GestureRecognizers.Add(captureFrontLicenseTap);
            frontLicenseImage.SetBinding(Image.SourceProperty, nameof(AddVehicleLicensePageViewModel.FrontLicenseImage));
            frontLicenseImage.Behaviors.Add(CreateValidationBehavior("PropertyChanged", nameof(AddVehicleLicensePageViewModel.ValidateFrontLicenseCommand)));
            var frontLicenseError = CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.FrontLicensePath));

            var nextButton = new Button { Text = AppResource.next, IsVisible = false };
            nextButton.SetBinding(Button.CommandProperty, nameof(AddVehicleLicensePageViewModel.OpenNextStepCommand));
            nextButton.Triggers.Add(ShowIn(LicensePageMode.New));
            var updateButton = new Button { Text = AppResource.update, IsVisible = false };
            updateButton.SetBinding(Button.CommandProperty, nameof(AddVehicleLicensePageViewModel.UpdateVehicleLicenseCommand));
            updateButton.Triggers.Add(ShowIn(LicensePageMode.Edit));

            var form = new StackLayout
            {
                Children =
                {
                    cityPicker,
                    cityError,
                    expiryDatePicker,
                    expiryDateError,
                    licenseNumberEntry,
                    licenseNumberError,
                    chassisNumberEntry,
                    chassisNumberError,
                    licenseOwnerPicker,
                    licenseOwnerError,
                    documentsMandatoryMark,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { frontLicenseImage, frontLicenseMandatoryMark }
                    },
                    frontLicenseError,
                    CreateCaptureImage("BackLicenseImage", nameof(AddVehicleLicensePageViewModel.CaptureBackLicenseCommand), null),
                    CreateErrorLabel(nameof(AddVehicleLicensePageViewModel.BackLicensePath)),
                    CreateCaptureImage("FrontIdImage", nameof(AddVehicleLicensePageViewModel.CaptureFrontIdCommand), nameof(AddVehicleLicensePageViewModel.ShouldShowFrontId)),
                    CreateCaptureImage("BackIdImage", nameof(AddVehicleLicensePageViewModel.CaptureBackIdCommand), nameof(AddVehicleLicensePageViewModel.ShouldShowBackId)),
                    CreateCaptureImage("CommercialRegisterImage", nameof(AddVehicleLicensePageViewModel.CaptureCommercialRegisterCommand), nameof(AddVehicleLicensePageViewModel.ShouldShowCommercialRegister)),
                    nextButton,
                    updateButton
                }
            };

            this.Content = new StackLayout
            {
                Children =
                {
                    header,
                    new ScrollView { Content = form, VerticalOptions = LayoutOptions.FillAndExpand }
                }
            };
        }

        private static Image CreateCaptureImage(string source, string commandPath, string visiblePath)
        {
            var image = new Image { StyleId = source, Aspect = Aspect.AspectFill, HeightRequest = 160 };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            image.GestureRecognizers.Add(tap);
            image.SetBinding(Image.SourceProperty, source);
            // A null path leaves the image always visible, as for the back license image.
            if (visiblePath != null)
            {
                image.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            }

            return image;
        }

        private static DataTrigger ShowIn(LicensePageMode mode)
        {
            // Both buttons start hidden, and the trigger sets them visible only while FormMode
            // equals the mode: New shows next, Edit shows update.
            return new DataTrigger(typeof(Button))
            {
                Binding = new Binding(nameof(AddVehicleLicensePageViewModel.FormMode)),
                Value = mode,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            };
        }

        private static EventToCommandBehavior CreateValidationBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            return behavior;
        }

        private static Label CreateErrorLabel(string validatablePath)
        {
            var label = new Label { TextColor = Color.Red, FontSize = 12 };
            // Rebinding the label's context makes Errors[0] and IsValid resolve on the validatable
            // object, so the label shows its first error only while IsValid is false.
            label.SetBinding(BindableObject.BindingContextProperty, validatablePath);
            label.SetBinding(Label.TextProperty, "Errors[0]");
            label.SetBinding(VisualElement.IsVisibleProperty, "IsValid", converter: new InvertedBoolConverter());
            return label;
        }
    }
}
