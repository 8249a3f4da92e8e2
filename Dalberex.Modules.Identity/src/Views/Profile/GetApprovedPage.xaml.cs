/*
 * Builds a Xamarin.Forms page in code that lists the steps of getting approved, each shown as a
 * status image next to a tappable title and description, with a main action button at the bottom.
 * InitializeComponent builds the whole view tree: a title, a subtitle, a scrollable stack of
 * rounded cards and the button. Most values come from string-path bindings that resolve against
 * the page's BindingContext, while fixed texts are looked up once through Translate. The
 * constructor then uses ReactiveUI to bind each step's navigation command to both its image and
 * its text block, for as long as the page is activated.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using Core.FE.XAM. Pages.Reactive;
using Core.FE.XAM.Extensions.Markup;
using Dalberex.Modules.Identity.ViewModels.Profile;
using System.Reactive;
using Dalberex.Modules.Identity.Resources;

namespace Dalberex.Modules.Identity.Views.Profile {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class GetApprovedPage : ReactiveContentPage<GetApprovedPageViewModel> {
        /// <summary>
        /// Shared by the title, the subtitle and every step description, so all body text on the
        /// page keeps one dark tone; CardColor fills each card behind the steps.
        /// </summary>
        private static readonly Color DarkTextColor = Color.FromHex ( "#2E2E2E" );
        private static readonly Color CardColor = Color.FromHex ( "#F5F5F5" );

        /// <summary>
        /// Each step keeps an image and a text block as fields, not locals, because the BindCommand
        /// lambdas in the constructor reach them through the view, as in v =&gt;
        /// v.GoToProfileEditPageButton.
        /// </summary>
        private Image GoToProfileEditPageImage;
        private StackLayout GoToProfileEditPageButton;
        private Image GoToVerifyAccountPageImage;
        private StackLayout GoToVerifyAccountPageButton;
        private Image GoToDrivingLicensePageImage;
        private StackLayout GoToDrivingLicensePageButton;
        private Image GoToPreferredPaymentMethodPageImage;
        private StackLayout GoToPreferredPaymentMethodPageButton;
        private Image GoToExtraInfoPageImage;
        private StackLayout GoToExtraInfoPageButton;

        /// <summary>
        /// InitializeComponent has to run first, because it is the only place these fields are
        /// assigned; the binding lambdas below read them once the page is activated.
        /// </summary>
        public GetApprovedPage () {
            InitializeComponent ();
            InitializeViewBindings ();

            // The command bindings are made on every activation and disposed through the
            // disposables bag on deactivation, so none stays live while the page is not shown.
            this.WhenActivated ( disposables => {
                // Each command is bound twice, once to the image and once to the text block, so
                // tapping either side of a step triggers the same navigation; CreateTap also binds
                // these commands by path through the binding context.
                this.BindCommand ( ViewModel , vm => vm.GoToProfileEditPageCommand , v => v.GoToProfileEditPageButton )
                    .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToProfileEditPageCommand , v => v.GoToProfileEditPageImage )
                    .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToVerifyAccountPageCommand , v => v.GoToVerifyAccountPageImage )
                    .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToVerifyAccountPageCommand , v => v.GoToVerifyAccountPageButton )
                            .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToDrivingLicensePageCommand , v => v.GoToDrivingLicensePageImage )
                            .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToDrivingLicensePageCommand , v => v.GoToDrivingLicensePageButton )
                            .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToPreferredPaymentMethodPageCommand , v => v.GoToPreferredPaymentMethodPageImage )
                    .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToPreferredPaymentMethodPageCommand , v => v.GoToPreferredPaymentMethodPageButton )
                            .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToExtraInfoPageCommand , v => v.GoToExtraInfoPageImage )
                    .DisposeWith ( disposables );

                this.BindCommand ( ViewModel , vm => vm.GoToExtraInfoPageCommand , v => v.GoToExtraInfoPageButton )
                            .DisposeWith ( disposables );
            });
        }

        partial void InitializeViewBindings ();

        /// <summary>
        /// Sets page-level properties, then builds the steps from the top down and adds the cards
        /// to the scroll view and the scroll view to the main grid, finally assigning the finished
        /// tree to Content.
        /// </summary>
        private void InitializeComponent () {
            // The markup extension is called directly, without XAML, and its result is cast to
            // FlowDirection, so the page gets whatever direction the extension supplies when it is
            // built.
            FlowDirection = (FlowDirection) ( (IMarkupExtension) new FlowDirectionExtension () ).ProvideValue ( null );
            BackgroundColor = (Color) Application.Current.Resources["MainBackgroundColor"];
            // Ties the page's IsBusy flag to the view model's IsBusy by property name.
            this.SetBinding ( IsBusyProperty , nameof ( GetApprovedPageViewModel.IsBusy ) );
            NavigationPage.SetHasNavigationBar ( this , true );
            NavigationPage.SetHasBackButton ( this , true );
            // A null title leaves the back button with no text beside its arrow.
            NavigationPage.SetBackButtonTitle ( this , null );
            NavigationPage.SetIconColor ( this , Color.Black );

            var titleLabel = new Label {
                Margin = new Thickness ( 0 , 0 ) ,
                TextColor = DarkTextColor ,
                FontFamily = "CircularStdBold" ,
                FontSize = 25
            };
            // The title is bound rather than translated, so its text follows GetApprovedToText
            // whenever the view model raises a change for it.
            titleLabel.SetBinding ( Label.TextProperty , nameof ( GetApprovedPageViewModel.GetApprovedToText ) );

            var subtitleLabel = new Label {
                Text = Translate ( "sinceThisFirstTrip" ) ,
                TextColor = DarkTextColor ,
                FontFamily = "CircularStdBook" ,
                FontSize = 15
            };

            // Profile picture
            GoToProfileEditPageImage = CreateStepImage ( nameof ( GetApprovedPageViewModel.ProfileImageState ) ,
                nameof ( GetApprovedPageViewModel.GoToProfileEditPageCommand ) );
            // Only the profile step binds its description to the view model; the other steps set a
            // fixed translated text, so only this line can change while the page is open.
            var profileDescription = CreateStepDescription ();
            profileDescription.SetBinding ( Label.TextProperty , nameof ( GetApprovedPageViewModel.ProfilePictureDescription ) );
            GoToProfileEditPageButton = CreateStepButton ( "profilePicture" , profileDescription ,
                nameof ( GetApprovedPageViewModel.GoToProfileEditPageCommand ) );

            // Identification
            GoToVerifyAccountPageImage = CreateStepImage ( nameof ( GetApprovedPageViewModel.IdentificationImageState ) ,
                nameof ( GetApprovedPageViewModel.GoToVerifyAccountPageCommand ) );
            var identificationDescription = CreateStepDescription ();
            identificationDescription.Text = Translate ( "needToSureAuthintecation" );
            GoToVerifyAccountPageButton = CreateStepButton ( "identification" , identificationDescription ,
                nameof ( GetApprovedPageViewModel.GoToVerifyAccountPageCommand ) );

            // Driving license
            GoToDrivingLicensePageImage = CreateStepImage ( nameof ( GetApprovedPageViewModel.DrivingLicenseImageState ) ,
                nameof ( GetApprovedPageViewModel.GoToDrivingLicensePageCommand ) );
            // The driving licence and payment steps are hidden unless IsDrarino is true. Both the
            // image and the text block must be bound, because hiding only one would leave the
            // other showing in its grid row.
            GoToDrivingLicensePageImage.SetBinding ( IsVisibleProperty , nameof ( GetApprovedPageViewModel.IsDrarino ) );
            var drivingLicenseDescription = CreateStepDescription ();
            drivingLicenseDescription.Text = Translate ( "youMustHaveAValidLicenseDriver" );
            GoToDrivingLicensePageButton = CreateStepButton ( "driverLicense" , drivingLicenseDescription ,
                nameof ( GetApprovedPageViewModel.GoToDrivingLicensePageCommand ) );
            GoToDrivingLicensePageButton.SetBinding ( IsVisibleProperty , nameof ( GetApprovedPageViewModel.IsDrarino ) );

            // Payment method
            GoToPreferredPaymentMethodPageImage = CreateStepImage ( nameof ( GetApprovedPageViewModel.PaymentImageState ) ,
                nameof ( GetApprovedPageViewModel.GoToPreferredPaymentMethodPageCommand ) );
            GoToPreferredPaymentMethodPageImage.SetBinding ( IsVisibleProperty , nameof ( GetApprovedPageViewModel.IsDrarino ) );
            var paymentDescription = CreateStepDescription ();
            paymentDescription.Text = Translate ( "youCanPayCashOrCredit" );
            GoToPreferredPaymentMethodPageButton = CreateStepButton ( "paymentMethod2" , paymentDescription ,
                nameof ( GetApprovedPageViewModel.GoToPreferredPaymentMethodPageCommand ) );
            GoToPreferredPaymentMethodPageButton.SetBinding ( IsVisibleProperty , nameof ( GetApprovedPageViewModel.IsDrarino ) );

            // The two upper rows are fixed at 80 while the driving licence and payment rows are
            // Auto, so those two can collapse when their IsDrarino-bound views are hidden instead
            // of keeping an empty 80-unit gap.
            var stepsGrid = CreateStepsGrid ();
            stepsGrid.RowDefinitions.Add ( new RowDefinition { Height = 80 } );
            stepsGrid.RowDefinitions.Add ( new RowDefinition { Height = 80 } );
            stepsGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Auto } );
            stepsGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Auto } );
            // Children.Add takes column then row, so images go into the 80-wide column 0 and the
            // text blocks into the star column 1; the profile step, for example, sits at column 0
            // and 1 of row 0.
            stepsGrid.Children.Add ( GoToProfileEditPageImage , 0 , 0 );
            stepsGrid.Children.Add ( GoToProfileEditPageButton , 1 , 0 );
            stepsGrid.Children.Add ( GoToVerifyAccountPageImage , 0 , 1 );
            stepsGrid.Children.Add ( GoToVerifyAccountPageButton , 1 , 1 );
            stepsGrid.Children.Add ( GoToDrivingLicensePageImage , 0 , 2 );
            stepsGrid.Children.Add ( GoToDrivingLicensePageButton , 1 , 2 );
            stepsGrid.Children.Add ( GoToPreferredPaymentMethodPageImage , 0 , 3 );
            stepsGrid.Children.Add ( GoToPreferredPaymentMethodPageButton , 1 , 3 );

            // Extra info
            GoToExtraInfoPageImage = CreateStepImage ( nameof ( GetApprovedPageViewModel.ExtraImageState ) ,
                nameof ( GetApprovedPageViewModel.GoToExtraInfoPageCommand ) );
            var extraInfoDescription = CreateStepDescription ();
            extraInfoDescription.Text = Translate ( "dalberexExtraInfoShortDesc" );
            GoToExtraInfoPageButton = CreateStepButton ( "drarinoExtraInfo" , extraInfoDescription ,
                nameof ( GetApprovedPageViewModel.GoToExtraInfoPageCommand ) );

            // The extra-info step gets its own grid and card, so a single IsVisible binding on the
            // card can hide it as a whole.
            var extraInfoGrid = CreateStepsGrid ();
            extraInfoGrid.RowDefinitions.Add ( new RowDefinition { Height = 80 } );
            extraInfoGrid.Children.Add ( GoToExtraInfoPageImage , 0 , 0 );
            extraInfoGrid.Children.Add ( GoToExtraInfoPageButton , 1 , 0 );

            var extraInfoCard = CreateCard ( extraInfoGrid );
            extraInfoCard.SetBinding ( IsVisibleProperty , nameof ( GetApprovedPageViewModel.IsDrarino ) );

            // Zero spacing and padding leave each card's own vertical margin of 10 as the only gap
            // between the two cards.
            var cardsLayout = new StackLayout {
                Margin = new Thickness ( 0 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Start ,
                Padding = new Thickness ( 0 ) ,
                Spacing = 0
            };
            cardsLayout.Children.Add ( CreateCard ( stepsGrid ) );
            cardsLayout.Children.Add ( extraInfoCard );

            // The scroll view holds only the cards, so the title, subtitle and button stay put
            // while a long list of steps scrolls.
            var scrollView = new ScrollView {
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Fill ,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never ,
                Content = cardsLayout
            };

            // The button style comes from the application's resource dictionary by key, and the
            // explicit properties set after it here override matching setters in that style.
            var getApprovedButton = new Button {
                Style = (Style) Application.Current.Resources["PrimaryMainActionButtonStyle"] ,
                Margin = new Thickness ( 0 , 15 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Center ,
                Text = Translate ( "getApprovedText" ) ,
                CornerRadius = 10
            };
            // Unlike the step commands, GetApprovedCommand is bound only through the binding
            // context, with no ReactiveUI binding in the constructor.
            getApprovedButton.SetBinding ( Button.CommandProperty , nameof ( GetApprovedPageViewModel.GetApprovedCommand ) );

            var mainGrid = new Grid {
                Margin = new Thickness ( 25 , 10 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Fill ,
                RowSpacing = 10 ,
                ColumnSpacing = 0
            };
            // Rows are title, subtitle, scroll view and button; only the scroll view's row is
            // Star, so it takes all height the other Auto rows leave, which keeps the button at
            // the bottom.
            mainGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Auto } );
            mainGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Auto } );
            mainGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Star } );
            mainGrid.RowDefinitions.Add ( new RowDefinition { Height = GridLength.Auto } );
            mainGrid.Children.Add ( titleLabel , 0 , 0 );
            mainGrid.Children.Add ( subtitleLabel , 0 , 1 );
            mainGrid.Children.Add ( scrollView , 0 , 2 );
            mainGrid.Children.Add ( getApprovedButton , 0 , 3 );

            Content = mainGrid;
        }

        /// <summary>
        /// The key is resolved once when the page is built and the result is stored as plain text,
        /// so a later language change does not update labels that already hold it.
        /// </summary>
        private static string Translate ( string key ) =>
            (string) new TranslateExtension { Text = key }.ProvideValue ( null );

        /// <summary>
        /// Wraps content in a rounded card with a radius of 10, zero border thickness and no
        /// padding, so the grid inside sets its own spacing through its margin.
        /// </summary>
        private static PancakeView CreateCard ( View content ) {
            var card = new PancakeView {
                BackgroundColor = CardColor ,
                Margin = new Thickness ( 0 , 10 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Start ,
                Padding = new Thickness ( 0 ) ,
                Border = new BorderMarkupExtension { Thickness = 0 }.ProvideValue ( null ) ,
                CornerRadius = new CornerRadius ( 10 ) ,
                Content = content
            };
            return card;
        }

        /// <summary>
        /// Returns a grid with columns only; each caller adds its own rows, four for the main steps
        /// and one for extra info.
        /// </summary>
        private static Grid CreateStepsGrid () {
            var grid = new Grid {
                Margin = new Thickness ( 0 , 15 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Start ,
                RowSpacing = 10 ,
                ColumnSpacing = 0
            };
            // The fixed 80-unit width lines up the images of every step, whichever card they sit
            // in, while the star column gives the text all remaining width.
            grid.ColumnDefinitions.Add ( new ColumnDefinition { Width = 80 } );
            grid.ColumnDefinitions.Add ( new ColumnDefinition { Width = GridLength.Star } );
            return grid;
        }

        /// <summary>
        /// Builds a step's status image whose source is bound to the given view-model path and
        /// which runs the command at commandPath when tapped.
        /// </summary>
        private static Image CreateStepImage ( string imageStatePath , string commandPath ) {
            var image = new Image {
                Margin = new Thickness ( 10 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Fill ,
                Aspect = Aspect.AspectFit
            };
            // The value at imageStatePath is used directly as the image source, so the view model
            // sets each step's picture rather than a plain flag.
            image.SetBinding ( Image.SourceProperty , imageStatePath );
            image.GestureRecognizers.Add ( CreateTap ( commandPath ) );
            return image;
        }

        /// <summary>
        /// Builds the tappable text block of a step: a translated title above the description label
        /// the caller passes in, with a tap recognizer for commandPath.
        /// </summary>
        private static StackLayout CreateStepButton ( string titleKey , Label descriptionLabel , string commandPath ) {
            var button = new StackLayout {
                Margin = new Thickness ( 10 , 0 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Center ,
                Padding = new Thickness ( 0 ) ,
                Spacing = 5
            };
            // A StackLayout has no Command property, so taps are caught by a gesture recognizer on
            // the whole layout, covering both labels.
            button.GestureRecognizers.Add ( CreateTap ( commandPath ) );

            var titleLabel = CreateStepLabel ();
            titleLabel.Text = Translate ( titleKey );
            titleLabel.TextColor = Color.Black;
            titleLabel.FontSize = 15;

            button.Children.Add ( titleLabel );
            button.Children.Add ( descriptionLabel );
            return button;
        }

        /// <summary>
        /// Returns a label with no text; each caller either sets a translated text or binds it, as
        /// the profile step does.
        /// </summary>
        private static Label CreateStepDescription () {
            var label = CreateStepLabel ();
            label.Opacity = 0.75;
            label.TextColor = DarkTextColor;
            label.FontSize = 12;
            return label;
        }

        /// <summary>
        /// The common base for step titles and descriptions: no margin or padding, left-aligned and
        /// vertically centred, so only the callers' font size, color and opacity differ.
        /// </summary>
        private static Label CreateStepLabel () =>
            new Label {
                Margin = new Thickness ( 0 ) ,
                HorizontalOptions = LayoutOptions.Fill ,
                VerticalOptions = LayoutOptions.Center ,
                Padding = new Thickness ( 0 ) ,
                HorizontalTextAlignment = TextAlignment.Start ,
                VerticalTextAlignment = TextAlignment.Center
            };

        /// <summary>
        /// The command is bound by path, not set directly, so it resolves through the binding
        /// context that gesture recognizers take from the view they belong to.
        /// </summary>
        private static TapGestureRecognizer CreateTap ( string commandPath ) {
            var tap = new TapGestureRecognizer ();
            tap.SetBinding ( TapGestureRecognizer.CommandProperty , commandPath );
            return tap;
        }
    }
}
