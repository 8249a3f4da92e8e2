/*
 * Wires the pickup page's inspection controls to view-model properties and commands in code rather
 * than markup. There are separate groups for the back and roof photo captures, the claim toggles,
 * and the exterior and interior issue sections. Each binding gives only a path, written with
 * nameof, so renaming a view-model member breaks the build instead of silently leaving a control
 * unbound.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverPickUpPage : ContentPage
    {
        #region Methods

        /// <summary>
        /// No binding names a Source, so each path resolves against the control's BindingContext
        /// and stays empty until that context exposes members with these names; bindings without an
        /// explicit mode use the target property's default mode.
        /// </summary>
        private void BindInspectionData()
        {
            // TwoWay lets a path set inside the capture view flow back into BackImagePath, and a
            // path set by the view model appear in the view.
            BackImageCapture.SetBinding(ImageCaptureView.ImagePathProperty, new Binding(nameof(DriverPickUpPageViewModel.BackImagePath), BindingMode.TwoWay));

            // The roof photo has three parts: a tap runs CaptureRoofCommand, the Image shows
            // RoofImage, and the capture view checks its photo through RoofImageValidationCommand.
            RoofImageTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(DriverPickUpPageViewModel.CaptureRoofCommand)));
            RoofImage.SetBinding(Image.SourceProperty, new Binding(nameof(DriverPickUpPageViewModel.RoofImage)));
            RoofImageCapture.SetBinding(ImageCaptureView.ValidateCommandProperty, new Binding(nameof(DriverPickUpPageViewModel.RoofImageValidationCommand)));
            RoofImageCapture.SetBinding(ImageCaptureView.ImagePathProperty, new Binding(nameof(DriverPickUpPageViewModel.RoofImagePath), BindingMode.TwoWay));

            // The check box and the switch both write IsChosen's shared property, so toggling
            // either one updates IsClaimChosen, and the other control follows whenever the view
            // model raises a change notification.
            ClaimCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(DriverPickUpPageViewModel.IsClaimChosen), BindingMode.TwoWay));
            ClaimSwitch.SetBinding(Switch.IsToggledProperty, new Binding(nameof(DriverPickUpPageViewModel.IsClaimChosen), BindingMode.TwoWay));

            ExteriorIssuePicker.SetBinding(IssueLookupPicker.ItemsProperty, new Binding(nameof(DriverPickUpPageViewModel.ExteriorIssue), BindingMode.TwoWay));
            ExteriorIssuePicker.SetBinding(IssueLookupPicker.SelectedItemsProperty, new Binding(nameof(DriverPickUpPageViewModel.SelectedExteriorIssue), BindingMode.TwoWay));
            // Both exterior containers show or hide with IsThereExteriorIssues, which
            // ExteriorIssuesCheckBox below writes when checked or unchecked.
            ExteriorIssuesContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DriverPickUpPageViewModel.IsThereExteriorIssues), BindingMode.TwoWay));
            ExteriorIssueFilesContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DriverPickUpPageViewModel.IsThereExteriorIssues), BindingMode.TwoWay));
            ExteriorIssuesEditor.SetBinding(IssuesEditorView.ValidateIssueCommandProperty, new Binding(nameof(DriverPickUpPageViewModel.ValidateExteriorIssueCommand), BindingMode.TwoWay));
            ExteriorIssuesEditor.SetBinding(IssuesEditorView.ValidateImageCommandProperty, new Binding(nameof(DriverPickUpPageViewModel.ValidateExteriorImageCommand), BindingMode.TwoWay));
            // TwoWay on the add and remove index properties lets index values set by the editor
            // reach the view model, and the reverse.
            ExteriorIssuesEditor.SetBinding(IssuesEditorView.AddIssueIndexProperty, new Binding(nameof(DriverPickUpPageViewModel.AddExteriorIssueIndex), BindingMode.TwoWay));
            ExteriorIssuesEditor.SetBinding(IssuesEditorView.RemoveIssueIndexProperty, new Binding(nameof(DriverPickUpPageViewModel.RemoveExteriorIssueIndex), BindingMode.TwoWay));
            // ItemsSource keeps its default mode, so the list only reads ExteriorInspectionIssues.
            ExteriorIssuesListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding(nameof(DriverPickUpPageViewModel.ExteriorInspectionIssues)));
            ExteriorIssuesCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(DriverPickUpPageViewModel.IsThereExteriorIssues), BindingMode.TwoWay));
            AddExteriorIssueFile.SetBinding(Button.CommandProperty, new Binding(nameof(DriverPickUpPageViewModel.AddExteriorIssueCommand)));

            // The interior section binds the same editor and picker members, but nothing in this
            // method writes IsThereInteriorIssues; the two interior containers only read it.
            InteriorIssuePicker.SetBinding(IssueLookupPicker.ItemsProperty, new Binding(nameof(DriverPickUpPageViewModel.InteriorIssue), BindingMode.TwoWay));
            InteriorIssuePicker.SetBinding(IssueLookupPicker.SelectedItemsProperty, new Binding(nameof(DriverPickUpPageViewModel.SelectedInteriorIssue), BindingMode.TwoWay));
            InteriorIssuesContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DriverPickUpPageViewModel.IsThereInteriorIssues)));
            InteriorIssueFilesContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(DriverPickUpPageViewModel.IsThereInteriorIssues)));
            InteriorIssuesEditor.SetBinding(IssuesEditorView.ValidateIssueCommandProperty, new Binding(nameof(DriverPickUpPageViewModel.ValidateInteriorIssueCommand), BindingMode.TwoWay));
            InteriorIssuesEditor.SetBinding(IssuesEditorView.ValidateImageCommandProperty, new Binding(nameof(DriverPickUpPageViewModel.ValidateInteriorImageCommand), BindingMode.TwoWay));
            InteriorIssuesEditor.SetBinding(IssuesEditorView.AddIssueIndexProperty, new Binding(nameof(DriverPickUpPageViewModel.AddInteriorIssueIndex), BindingMode.TwoWay));
            InteriorIssuesEditor.SetBinding(IssuesEditorView.RemoveIssueIndexProperty, new Binding(nameof(DriverPickUpPageViewModel.RemoveInteriorIssueIndex), BindingMode.TwoWay));
        }
        #endregion
    }
}
