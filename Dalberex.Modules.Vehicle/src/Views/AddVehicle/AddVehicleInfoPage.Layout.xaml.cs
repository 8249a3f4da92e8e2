/*
 * Builds the vehicle info form in code: InitializeComponent puts a single StackLayout on the page,
 * and every control in it binds by property name to the page's view model. Most make, model and
 * year inputs come in pairs, a picker and a typed entry, and the view model's CarNotListed flag
 * decides which of each pair shows. The two submit buttons are switched by FormMode instead.
 * Control events reach view model commands through EventToCommandBehavior, which is always bound
 * through the page so that it still works on entries whose own context was replaced.
 */
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using View = Xamarin.Forms.View;
    public sealed partial class AddVehicleInfoPage : ContentPage
    {
        /// <summary>
        /// One shared instance serves every control that must show when CarNotListed is false,
        /// turning true into hidden and false into visible.
        /// </summary>
        private static readonly InvertedBoolConverter InvertedBool = new InvertedBoolConverter();
        /// <summary>
        /// Each call builds a new control tree and replaces whatever Content the page held before.
        /// </summary>
        private void InitializeComponent() => Content = CreateVehicleInfoForm();


        /// <summary>
        /// Children are listed in on-screen order, top to bottom. Of the lookup pickers, only the
        /// range picker is passed false, so it stays visible whatever CarNotListed holds.
        /// </summary>
        private View CreateVehicleInfoForm()
        {
            // The back button keeps the page's own BindingContext, so GoBackCommand binds directly
            // without the page-relative path used by the behaviors.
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
                        AppResource.make,
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeCommand),
                        nameof(AddVehicleInfoPageViewModel.Makes),
                        nameof(AddVehicleInfoPageViewModel.SelectedMake),
                        true),
                    CreateValidatedEntry(
                        AppResource.make,
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedMakeName),
                        true),
                    CreateLookupPicker(
                        AppResource.model,
                        nameof(AddVehicleInfoPageViewModel.SelectedModelCommand),
                        nameof(AddVehicleInfoPageViewModel.Models),
                        nameof(AddVehicleInfoPageViewModel.SelectedModel),
                        true),
                    CreateValidatedEntry(
                        AppResource.model,
                        nameof(AddVehicleInfoPageViewModel.SelectedModelCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedModelName),
                        true),
                    CreateLookupPicker(
                        AppResource.year,
                        nameof(AddVehicleInfoPageViewModel.ValidateYearCommand),
                        nameof(AddVehicleInfoPageViewModel.Years),
                        nameof(AddVehicleInfoPageViewModel.SelectedYear),
                        true),
                    CreateValidatedEntry(
                        AppResource.year,
                        nameof(AddVehicleInfoPageViewModel.ValidateYearCommand),
                        nameof(AddVehicleInfoPageViewModel.SelectedYearValue),
                        true),
                    CreateValidatedEntry(
                        AppResource.cc,
                        nameof(AddVehicleInfoPageViewModel.ValidateCcCommand),
                        nameof(AddVehicleInfoPageViewModel.Cc),
                        false),
                    CreateValidatedEntry(
                        AppResource.cc,
                        nameof(AddVehicleInfoPageViewModel.ValidateCcCommand),
                        nameof(AddVehicleInfoPageViewModel.Cc),
                        true),
                    CreateLookupPicker(
                        AppResource.range,
                        nameof(AddVehicleInfoPageViewModel.ValidateRangeCommand),
                        nameof(AddVehicleInfoPageViewModel.Ranges),
                        nameof(AddVehicleInfoPageViewModel.SelectedRange),
                        false),
                    CreateTransmissionPicker(),
                    CreateSubmitButton(AppResource.next, nameof(AddVehicleInfoPageViewModel.OpenAddVehicleImagesCommand), ViewModels.AddVehicleInfoPageMode.Edit),
                    CreateSubmitButton(AppResource.SaveChanges, nameof(AddVehicleInfoPageViewModel.UpdateVehicleInfoCommand), ViewModels.AddVehicleInfoPageMode.New)
                }
            };
        }

        /// <summary>
        /// Selecting an item fires the command at commandPath. Each item is shown through its Name
        /// property, so every element of the itemsPath collection needs one.
        /// </summary>
        private Picker CreateLookupPicker(string title, string commandPath, string itemsPath, string selectedPath, bool hideWhenNotListed)
        {
            var picker = new Picker { Title = title, ItemDisplayBinding = new Binding("Name") };
            picker.Behaviors.Add(CreateCommandBehavior("SelectedIndexChanged", commandPath));
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            // TwoWay lets the view model preselect or clear the choice.
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            // With false, no visibility binding is set and the picker is always shown.
            if (hideWhenNotListed)
            {
                // When the car is not listed, the picker hides and the typed entry takes its
                // place.
                picker.SetBinding(VisualElement.IsVisibleProperty, nameof(AddVehicleInfoPageViewModel.CarNotListed), converter: InvertedBool);
            }
            return picker;
        }

        /// <summary>
        /// Unlike the lookup pickers, this one binds SelectedIndex rather than SelectedItem, so the
        /// view model keeps a position in TransmissionTypes, with -1 meaning nothing chosen. It has
        /// no CarNotListed binding and is always shown.
        /// </summary>
        private Picker CreateTransmissionPicker()
        {
            var picker = new Picker { Title = AppResource.transmission, ItemDisplayBinding = new Binding("Name") };
            picker.Behaviors.Add(CreateCommandBehavior("SelectedIndexChanged", nameof(AddVehicleInfoPageViewModel.ValidateTransmissionCommand)));
            picker.SetBinding(Picker.ItemsSourceProperty, nameof(AddVehicleInfoPageViewModel.TransmissionTypes));
            picker.SetBinding(Picker.SelectedIndexProperty, nameof(AddVehicleInfoPageViewModel.SelectedTransmissionTypeIndex), BindingMode.TwoWay);
            return picker;
        }

        /// <summary>
        /// hiddenIn names the mode that hides the button. The Next button hides in Edit and Save
        /// Changes hides in New. A button stays visible whenever FormMode matches neither.
        /// </summary>
        private static Button CreateSubmitButton(string text, string commandPath, ViewModels.AddVehicleInfoPageMode hiddenIn)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            // The trigger applies only while FormMode equals hiddenIn. Once the value differs, its
            // setter is withdrawn and the button goes back to the default IsVisible of true.
            var hidden = new DataTrigger(typeof(Button)) { Binding = new Binding(nameof(AddVehicleInfoPageViewModel.FormMode)), Value = hiddenIn };
            hidden.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
            button.Triggers.Add(hidden);
            return button;
        }

        /// <summary>
        /// The caller gets the wrapper layout, not the entry, because visibility is set on the
        /// wrapper.
        /// </summary>
        private View CreateValidatedEntry(string placeholder, string commandPath, string valuePath, bool visibleWhenNotListed)
        {
            var entry = new Entry { Placeholder = placeholder };
            // Validation runs when the field loses focus, not on every keystroke.
            entry.Behaviors.Add(CreateCommandBehavior("Unfocused", commandPath));
            // The entry's context becomes the bound value object, so valuePath must name an object
            // that exposes a Value property.
            entry.SetBinding(BindableObject.BindingContextProperty, valuePath);
            // This path resolves against the value object. Typing writes back to its Value, and a
            // change to Value in the view model updates the text.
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
            // For example, the first Cc entry passes false, so it uses InvertedBool and shows only
            // while CarNotListed is false. The second passes true and shows only while it is true.
            return container;
        }

        /// <summary>
        /// The behavior is built per control, so the same command can be attached to several
        /// controls, as the paired picker and entry do.
        /// </summary>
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
