/*
 * Builds the owner availability page in code: a back button and header label, a multi-select
 * calendar bound to SelectedDates, and a footer that shows Publish or Cancel/Save depending on
 * IsFirstPublish.
 */
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerCalendarAvailabilityPage : ContentPage
    {
        public OwnerCalendarAvailabilityPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var backButton = new Button { Text = "Back", HorizontalOptions = LayoutOptions.Start };
            backButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            HeaderLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };

            MainCalendar = new SfCalendar
            {
                SelectionMode = Syncfusion.SfCalendar.XForms.SelectionMode.MultiSelection,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainCalendar.SetBinding(SfCalendar.SelectedDatesProperty, "SelectedDates");

            var publishButton = new Button { Text = "Publish" };
            publishButton.SetBinding(VisualElement.IsVisibleProperty, "IsFirstPublish");
            publishButton.SetBinding(Button.CommandProperty, "SubmitAvailabilityCommand");

            var cancelButton = new Button { Text = "Cancel", HorizontalOptions = LayoutOptions.FillAndExpand };
            HideWhenFirstPublish(cancelButton);
            cancelButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            var saveButton = new Button { Text = "Save", HorizontalOptions = LayoutOptions.FillAndExpand };
            HideWhenFirstPublish(saveButton);
            saveButton.SetBinding(Button.CommandProperty, "SubmitAvailabilityCommand");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 8),
                Children = { backButton, HeaderLabel }
            };

            var footer = new StackLayout
            {
                Padding = new Thickness(16, 8),
                Children =
                {
                    publishButton,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { cancelButton, saveButton }
                    }
                }
            };

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { header, MainCalendar, footer }
            };
        }

        private static void HideWhenFirstPublish(View view)
        {
            var trigger = new DataTrigger(view.GetType())
            {
                Binding = new Binding("IsFirstPublish"),
                Value = true
            };
            // When IsFirstPublish is true the view hides. Otherwise it stays visible, the reverse
            // of the Publish button's direct binding.
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            view.Triggers.Add(trigger);
        }
    }
}
