/*
 * Builds the verification form in code, binding each control to the view model by property path
 * and laying a busy indicator over the scrolling form.
 */
using Dalberex.Common.Controls;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VerifyAccountPage : Core.FE.XAM.Pages.Reactive.ReactiveContentPage<VerifyAccountPageViewModel>
    {
        /// <summary>
        /// Kept as a field, while every other control here is a local.
        /// </summary>
        private ExtendedDatePicker DateOfBirthPicker;

        public VerifyAccountPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var notNullConverter = new IsNotNullOrEmptyConverter();

            var loader = new ActivityIndicator { IsRunning = true };
            loader.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.IsBusy));

            var skipButton = new Button { Text = "Skip" };
            skipButton.SetBinding(Button.CommandProperty, nameof(VerifyAccountPageViewModel.SkipCommand));
            skipButton.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.UserDocumentStatusTracker),
                converter: notNullConverter);

            var totalStepsSpan = new Span();
            totalStepsSpan.SetBinding(Span.TextProperty, "UserDocumentStatusTracker.TotalNumberOfSteps");
            var currentStepSpan = new Span();
            currentStepSpan.SetBinding(Span.TextProperty, "UserDocumentStatusTracker.CurrentStep");

            var stepsLabel = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = "Step " }, currentStepSpan, new Span { Text = " of " }, totalStepsSpan }
                }
            };
            stepsLabel.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.UserDocumentStatusTracker),
                converter: notNullConverter);

            var reasonSubTitle = new Label { Text = "Reason", FontAttributes = FontAttributes.Bold };
            reasonSubTitle.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.HasReason));

            var reasonLabel = new Label();
            reasonLabel.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.HasReason));
            reasonLabel.SetBinding(Label.TextProperty, "NationalIdProfile.RejectionReason");

            var commentLabel = new Label();
            commentLabel.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.HasComment));
            commentLabel.SetBinding(Label.TextProperty, "NationalIdProfile.RejectionComment");

            var commentCard = new Frame { Content = commentLabel };
            commentCard.SetBinding(IsVisibleProperty, nameof(VerifyAccountPageViewModel.HasComment));

            var situationPicker = new Picker();
            situationPicker.SetBinding(IsEnabledProperty, nameof(VerifyAccountPageViewModel.IsUserAllowedToEdit));
            situationPicker.SetBinding(Picker.SelectedIndexProperty,
                nameof(VerifyAccountPageViewModel.SelectedIdentityTypeIndex), BindingMode.TwoWay);
            situationPicker.SetBinding(Picker.ItemsSourceProperty, nameof(VerifyAccountPageViewModel.IdentityTypes));

            var validateIdBehavior = new EventToCommandBehavior { EventName = nameof(VisualElement.Unfocused) };
            validateIdBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                nameof(VerifyAccountPageViewModel.ValidateIdCommand));

            var idNumberEntry = new Entry();
            idNumberEntry.Behaviors.Add(validateIdBehavior);
            idNumberEntry.SetBinding(Entry.TextProperty, "IdNumber.Value", BindingMode.TwoWay);

            DateOfBirthPicker = new ExtendedDatePicker();
            DateOfBirthPicker.SetBinding(ExtendedDatePicker.SelectedDateProperty,
                nameof(VerifyAccountPageViewModel.SelectedExpiryDate), BindingMode.TwoWay);

            var expiryDateEntry = new Entry { IsReadOnly = true };
            expiryDateEntry.SetBinding(Entry.TextProperty, "ExpiryDateValue.Value", BindingMode.TwoWay);

            var captureFrontIdGesture = new TapGestureRecognizer();
            captureFrontIdGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                nameof(VerifyAccountPageViewModel.CaptureFrontIdCommand));

            var frontIdImage = new Image { Aspect = Aspect.AspectFit };
            frontIdImage.SetBinding(Image.SourceProperty, nameof(VerifyAccountPageViewModel.FrontIdImage));
            frontIdImage.GestureRecognizers.Add(captureFrontIdGesture);

            var validateFrontImageBehavior = new EventToCommandBehavior { EventName = nameof(Entry.TextChanged) };
            validateFrontImageBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                nameof(VerifyAccountPageViewModel.ValidateFrontImageRequiredCommand));

            var frontIdImageEntry = new Entry { IsReadOnly = true };
            frontIdImageEntry.Behaviors.Add(validateFrontImageBehavior);
            frontIdImageEntry.SetBinding(Entry.TextProperty, "FrontIdImagePath.Value", BindingMode.TwoWay);

            var captureBackIdGesture = new TapGestureRecognizer();
            captureBackIdGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                nameof(VerifyAccountPageViewModel.CaptureBackIdCommand));

            var backIdImage = new Image { Aspect = Aspect.AspectFit };
            backIdImage.SetBinding(Image.SourceProperty, nameof(VerifyAccountPageViewModel.BackIdImage));
            backIdImage.GestureRecognizers.Add(captureBackIdGesture);

            var validateBackImageBehavior = new EventToCommandBehavior { EventName = nameof(Entry.TextChanged) };
            validateBackImageBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                nameof(VerifyAccountPageViewModel.ValidateBackImageRequiredCommand));

            var backIdImageEntry = new Entry { IsReadOnly = true };
            backIdImageEntry.Behaviors.Add(validateBackImageBehavior);
            backIdImageEntry.SetBinding(Entry.TextProperty, "BackIdImagePath.Value", BindingMode.TwoWay);

            var countryValueLabel = new Label();
            countryValueLabel.SetBinding(Label.TextProperty, "CountryName.Value");

            var chooseCountryGesture = new TapGestureRecognizer();
            chooseCountryGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                nameof(VerifyAccountPageViewModel.ChooseCountryCommand));
            countryValueLabel.GestureRecognizers.Add(chooseCountryGesture);

            var form = new StackLayout
            {
                Children =
                {
                    skipButton,
                    stepsLabel,
                    reasonSubTitle,
                    reasonLabel,
                    commentCard,
                    situationPicker,
                    idNumberEntry,
                    DateOfBirthPicker,
                    expiryDateEntry,
                    frontIdImage,
                    frontIdImageEntry,
                    backIdImage,
                    backIdImageEntry,
                    countryValueLabel
                }
            };

            Content = new Grid
            {
                Children =
                {
                    new ScrollView { Content = form },
                    loader
                }
            };
        }
    }
}
