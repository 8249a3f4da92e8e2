/*
 * Builds the car owner profile screen in code: one scroll view wrapping a vertical stack with a
 * back button, three owner images, and rows for name, phone, email, password, national ID, cache
 * clearing and two social links. None of the bindings set a Source, so each one resolves against
 * the BindingContext the elements inherit. Property paths come from nameof on
 * CarOwnerProfilePageViewModel, except phone and email, which are dotted string paths into
 * Profile. AddTap is the single helper that turns a view into a command target.
 */
using Dalberex.Modules.Identity.ViewModels.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarOwnerProfilePage : ContentPage
    {
        /// <summary>
        /// Each call creates a new, independent tree, and no field keeps a reference to any
        /// element.
        /// </summary>
        private View BuildProfileLayout()
        {
            var backButton = new Image();
            // The back button has no image source bound here, so its only role comes from the
            // GoBack command binding.
            AddTap(backButton, nameof(CarOwnerProfilePageViewModel.GoBack));

            var ownerBackground = new Image { Aspect = Aspect.AspectFill };
            // The background, the picture and the thumbnail all bind to OwnerImage, so changing
            // that one property updates all three at once.
            ownerBackground.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.OwnerImage));

            var ownerPicture = new Image { Aspect = Aspect.AspectFill };
            ownerPicture.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.OwnerImage));
            // The picture and the thumbnail run the same capture command, so either one starts a
            // new profile picture.
            AddTap(ownerPicture, nameof(CarOwnerProfilePageViewModel.CaptureOwnerProfilePictureCommand));

            var ownerThumbnail = new Image();
            ownerThumbnail.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.OwnerImage));
            AddTap(ownerThumbnail, nameof(CarOwnerProfilePageViewModel.CaptureOwnerProfilePictureCommand));

            var usernameLabel = new Label();
            usernameLabel.SetBinding(Label.TextProperty, nameof(CarOwnerProfilePageViewModel.Username));
            var nameArrow = new Image();
            nameArrow.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.RightImageDefault));
            var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { usernameLabel, nameArrow } };
            // The tap is added to the whole row, so touching the name or the arrow both run
            // openChangeName.
            AddTap(nameRow, nameof(CarOwnerProfilePageViewModel.openChangeName));

            var phoneLabel = new Label();
            // This dotted path tracks both Profile and PhoneNumber. If Profile is null, the label
            // keeps its default empty text.
            phoneLabel.SetBinding(Label.TextProperty, "Profile.PhoneNumber");
            var phoneStatusLabel = new Label();
            phoneStatusLabel.SetBinding(Label.TextProperty, nameof(CarOwnerProfilePageViewModel.PhoneStatus));
            // The phone and email rows get no tap recognizer, so they only display values.
            var phoneRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { phoneLabel, phoneStatusLabel } };

            var emailLabel = new Label();
            emailLabel.SetBinding(Label.TextProperty, "Profile.Email");
            var emailStatusLabel = new Label();
            emailStatusLabel.SetBinding(Label.TextProperty, nameof(CarOwnerProfilePageViewModel.EmailStatus));
            var emailRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { emailLabel, emailStatusLabel } };

            var passwordArrow = new Image();
            passwordArrow.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.RightImageDefault));
            // The label in this row has no text or binding, and only the arrow image is bound.
            var passwordRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label(), passwordArrow } };
            AddTap(passwordRow, nameof(CarOwnerProfilePageViewModel.openResetPassword));

            var nationalIdStatus = new Label();
            // The large and small status labels both bind to Status, and the two images both bind
            // to Image. The two pairs always show the same values.
            nationalIdStatus.SetBinding(Label.TextProperty, nameof(CarOwnerProfilePageViewModel.Status));
            var nationalIdImage = new Image();
            nationalIdImage.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.Image));
            var nationalIdStatusSmall = new Label();
            nationalIdStatusSmall.SetBinding(Label.TextProperty, nameof(CarOwnerProfilePageViewModel.Status));
            var nationalIdImageSmall = new Image();
            nationalIdImageSmall.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.Image));
            var nationalIdRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { nationalIdStatus, nationalIdImage, nationalIdStatusSmall, nationalIdImageSmall }
            };
            AddTap(nationalIdRow, nameof(CarOwnerProfilePageViewModel.openNationalId));

            var clearCacheRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label() } };
            AddTap(clearCacheRow, nameof(CarOwnerProfilePageViewModel.ClearCacheAndDataCommand));

            var facebookImage = new Image();
            facebookImage.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.ImageFacebook));
            // Tapping the Facebook image adds or edits the link. Tapping the cross removes it, and
            // the cross appears only while IsFacebookCrossVisble is true.
            AddTap(facebookImage, nameof(CarOwnerProfilePageViewModel.FacebookAddEditCommand));
            var facebookCross = new Image();
            facebookCross.SetBinding(VisualElement.IsVisibleProperty, nameof(CarOwnerProfilePageViewModel.IsFacebookCrossVisble));
            AddTap(facebookCross, nameof(CarOwnerProfilePageViewModel.RemoveFacebookCommand));
            var facebookRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { facebookImage, facebookCross } };

            var linkedInImage = new Image();
            linkedInImage.SetBinding(Image.SourceProperty, nameof(CarOwnerProfilePageViewModel.ImageLinkedIn));
            // The LinkedIn row follows the Facebook pattern, with its own visibility flag and
            // remove command.
            AddTap(linkedInImage, nameof(CarOwnerProfilePageViewModel.LinkedInAddEditCommand));
            var linkedInCross = new Image();
            linkedInCross.SetBinding(VisualElement.IsVisibleProperty, nameof(CarOwnerProfilePageViewModel.IsLinkedInCrossVisble));
            AddTap(linkedInCross, nameof(CarOwnerProfilePageViewModel.RemoveLinkedCommand));
            var linkedInRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { linkedInImage, linkedInCross } };

            // The order of the children here is the top-to-bottom order on screen. The ScrollView
            // lets the stack grow taller than the page.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        ownerBackground,
                        ownerPicture,
                        ownerThumbnail,
                        nameRow,
                        phoneRow,
                        emailRow,
                        passwordRow,
                        nationalIdRow,
                        clearCacheRow,
                        facebookRow,
                        linkedInRow
                    }
                }
            };
        }

        /// <summary>
        /// Each call adds a new recognizer, so calling this twice on one view stacks two taps that
        /// both fire. The command path resolves through the view's inherited binding context.
        /// </summary>
        private static void AddTap(View view, string commandPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }
    }
}
