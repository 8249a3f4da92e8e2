using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using View = Xamarin.Forms.View;
    public sealed partial class AddVehicleInfoPage : ContentPage
    {
        private static readonly InvertedBoolConverter InvertedBool = new InvertedBoolConverter();
        private void InitializeComponent() => Content = CreateVehicleInfoForm();


        private View CreateVehicleInfoForm()
        {
            var backButton = new ImageButton();
            backButton.SetBinding(ImageButton.CommandProperty, nameof(AddVehicleInfoPageViewModel.GoBackCommand));

            // Each picker is followed by its hand-typed counterpart, and both run the same
            // command. The two Cc entries have opposite visibility, so exactly one of them shows
            // at a time.
            return new StackLayout
            {
                Children =
                {
                    backButton,
                    CreateLookupPicker(
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeCommand),
                        nameof(AddVehicleInfoPageViewModel.Makes),
                        nameof(AddVehicleInfoPageViewModel.SelectedMake),
                        true),
                    CreateValidatedEntry(
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeName),
                        true),
                    CreateLookupPicker(
                        nameof(AddVehicleInfoPageViewModel.SelectedModelCommand),
                        nameof(AddVehicleInfoPageViewModel.Models),
                        nameof(AddVehicleInfoPageViewModel.SelectedModel),
                        true),
                    CreateValidatedEntry(
                        nameof(AddVehicleInfoPageViewModel.SelectedModelCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedModelName),
                        true),
                    CreateLookupPicker(
                        nameof(AddVehicleInfoPageViewModel.ValidateYearCommand),
                        nameof(AddVehicleInfoPageViewModel.Years),
                        nameof(AddVehicleInfoPageViewModel.SelectedYear),
                        true),
                    CreateValidatedEntry(
                        nameof(AddVehicleInfoPageViewModel.ValidateYearCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedYearValue),
                        true),
                    CreateValidatedEntry(
                        nameof(AddVehicleInfoPageViewModel.ValidateCcCommand),
                        nameof(AddVehicleInfoPageViewModel.Cc),
                        false),
                    CreateValidatedEntry(
                        nameof(AddVehicleInfoPageViewModel.ValidateCcCommand),
                        nameof(AddVehicleInfoPageViewModel.Cc),
                        true),
                    CreateLookupPicker(
                        nameof(AddVehicleInfoPageViewModel.ValidateRangeCommand),
                        nameof(AddVehicleInfoPageViewModel.Ranges),
                        nameof(AddVehicleInfoPageViewModel.SelectedRange),
                        false)
                }
            };
        }

        private Picker CreateLookupPicker(string commandPath, string itemsPath, string selectedPath, bool hideWhenNotListed)
        {
            var picker = new Picker();
            picker.Behaviors.Add(CreateCommandBehavior("SelectedIndexChanged", commandPath));
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            // TwoWay lets the view model preselect or clear the choice.
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            if (hideWhenNotListed)
            {
                // When the car is not listed, the picker hides and the typed entry takes its
                // place.
                picker.SetBinding(VisualElement.IsVisibleProperty, nameof(AddVehicleInfoPageViewModel.CarNotListed), converter: InvertedBool);
            }
            return picker;
        }

        private View CreateValidatedEntry(string commandPath, string valuePath, bool visibleWhenNotListed)
        {
            var entry = new Entry();
            // Validation runs when the field loses focus, not on every keystroke.
            entry.Behaviors.Add(CreateCommandBehavior("Unfocused", commandPath));
            // The entry's context becomes the bound value object, so valuePath must name an object
            // that exposes a Value property.
            entry.SetBinding(BindableObject.BindingContextProperty, valuePath);
            entry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);

            // The wrapper keeps the page's context, which lets CarNotListed resolve here even
            // though the entry's context was replaced.
            var container = new StackLayout { Children = { entry } };
            // With visibleWhenNotListed true, this shows only when CarNotListed is true; with
            // false, it shows only when it is false.
            container.SetBinding(
                VisualElement.IsVisibleProperty,
                nameof(AddVehicleInfoPageViewModel.CarNotListed),
                converter: visibleWhenNotListed ? null : InvertedBool);
            return container;
        }

        private EventToCommandBehavior CreateCommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventToCommandBehavior { EventName = eventName };
            // The entry's BindingContext is replaced by its value object, so commands are resolved
            // through the page's own BindingContext rather than the control's.
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext." + commandPath, source: this));
            return behavior;
        }
    }
}
