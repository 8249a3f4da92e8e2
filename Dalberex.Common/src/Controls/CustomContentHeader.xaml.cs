/*
 * Provides a reusable Xamarin.Forms header view whose title, optional subtitle, right text or
 * image, beside image, left image and three commands are all bindable properties. Each CLR
 * property only wraps GetValue/SetValue on a static BindableProperty, so values set by bindings
 * reach the XAML layout without passing through the wrappers. The left image default is computed
 * per instance from the culture manager held in Prism's static container, so that container must
 * be set up before the first read. Changing HasSubTitle adjusts how many grid rows the title label
 * spans.
 */
using System.Windows.Input;
using Prism.Ioc;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CustomContentHeader : ContentView
    {
        /// <summary>
        /// Re-resolves the culture manager on every read. In a right-to-left culture the back image
        /// is "forward.png", otherwise "back.png". The string converts implicitly to a file
        /// ImageSource.
        /// </summary>
        private static ImageSource DefaultBackImage => ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft ? "forward.png" : "back.png";
        /// <summary>
        /// Bindings, styles and XAML setters go straight to the BindableProperty and skip these
        /// wrappers. Any reaction to a change belongs in a propertyChanged callback, as with
        /// HasSubTitle, not in a setter here.
        /// </summary>
        public string HeaderTitle
        {
            get => (string)GetValue(HeaderTitleProperty);
            set => SetValue(HeaderTitleProperty, value);
        }
        public bool HasRightHeader
        {
            get => (bool)GetValue(HasRightHeaderProperty);
            set => SetValue(HasRightHeaderProperty, value);
        }
        public string RightHeader
        {
            get => (string)GetValue(RightHeaderProperty);
            set => SetValue(RightHeaderProperty, value);
        }
        public bool HasRightImage
        {
            get => (bool)GetValue(HasRightImageProperty);
            set => SetValue(HasRightImageProperty, value);
        }
        public ImageSource RightImage
        {
            get => (ImageSource)GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }
        public bool HasSubTitle
        {
            get => (bool)GetValue(HasSubTitleProperty);
            set => SetValue(HasSubTitleProperty, value);
        }
        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }
        public bool HasBesideImage
        {
            get => (bool)GetValue(HasBesideImageProperty);
            set => SetValue(HasBesideImageProperty, value);
        }
        public ImageSource BesideImage
        {
            get => (ImageSource)GetValue(BesideImageProperty);
            set => SetValue(BesideImageProperty, value);
        }
        public bool HasIndicator
        {
            get => (bool)GetValue(HasIndicatorProperty);
            set => SetValue(HasIndicatorProperty, value);
        }
        public bool HasLeftImage
        {
            get => (bool)GetValue(HasLeftImageProperty);
            set => SetValue(HasLeftImageProperty, value);
        }
        public ImageSource LeftImage
        {
            get => (ImageSource)GetValue(LeftImageProperty);
            set => SetValue(LeftImageProperty, value);
        }
        public ICommand RightCommand
        {
            get => (ICommand)GetValue(RightCommandProperty);
            set => SetValue(RightCommandProperty, value);
        }
        public ICommand BesideImageCommand
        {
            get => (ICommand)GetValue(BesideImageCommandProperty);
            set => SetValue(BesideImageCommandProperty, value);
        }
        public ICommand LeftCommand
        {
            get => (ICommand)GetValue(LeftCommandProperty);
            set => SetValue(LeftCommandProperty, value);
        }

        #region BindableProperties
        public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(CustomContentHeader), string.Empty);
        public static readonly BindableProperty HasRightHeaderProperty = BindableProperty.Create(nameof(HasRightHeader), typeof(bool), typeof(CustomContentHeader), false);
        public static readonly BindableProperty RightHeaderProperty = BindableProperty.Create(nameof(RightHeader), typeof(string), typeof(CustomContentHeader), string.Empty);
        public static readonly BindableProperty HasRightImageProperty = BindableProperty.Create(nameof(HasRightImage), typeof(bool), typeof(CustomContentHeader), false);
        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(ImageSource), typeof(CustomContentHeader), null);
        /// <summary>
        /// Must stay above BesideImageProperty. Static field initializers run in textual order, so
        /// if this line moved below, BesideImageProperty would be created with a null default.
        /// </summary>
        private static readonly ImageSource _downImage = "down.png";
        /// <summary>
        /// This is the only property with a change callback. It fires only when the value actually
        /// changes, so while HasSubTitle keeps its false default, the title keeps the row span set
        /// in XAML.
        /// </summary>
        public static readonly BindableProperty HasSubTitleProperty = BindableProperty.Create(nameof(HasSubTitle), typeof(bool), typeof(CustomContentHeader), false, propertyChanged: OnHasSubTitlePropertyChanged);
        public static readonly BindableProperty SubTitleProperty = BindableProperty.Create(nameof(SubTitle), typeof(string), typeof(CustomContentHeader), string.Empty);
        public static readonly BindableProperty HasBesideImageProperty = BindableProperty.Create(nameof(HasBesideImage), typeof(bool), typeof(CustomContentHeader), false);
        public static readonly BindableProperty BesideImageProperty = BindableProperty.Create(nameof(BesideImage), typeof(ImageSource), typeof(CustomContentHeader), _downImage);
        public static readonly BindableProperty HasIndicatorProperty = BindableProperty.Create(nameof(HasIndicator), typeof(bool), typeof(CustomContentHeader), false);
        public static readonly BindableProperty HasLeftImageProperty = BindableProperty.Create(nameof(HasLeftImage), typeof(bool), typeof(CustomContentHeader), false);
        /// <summary>
        /// The defaultValueCreator runs lazily for each instance the first time LeftImage is read
        /// without having been set. The culture is therefore read at that moment rather than when
        /// the type is initialized, and the null default passed here does not apply.
        /// </summary>
        public static readonly BindableProperty LeftImageProperty = BindableProperty.Create(nameof(LeftImage), typeof(ImageSource), typeof(CustomContentHeader), null, defaultValueCreator: _ =>
        {
            return DefaultBackImage;
        });
        /// <summary>
        /// No default value is passed, so the three commands start as null until a consumer binds
        /// them.
        /// </summary>
        public static readonly BindableProperty RightCommandProperty = BindableProperty.Create(nameof(RightCommand), typeof(ICommand), typeof(CustomContentHeader), defaultBindingMode: BindingMode.Default);
        public static readonly BindableProperty BesideImageCommandProperty = BindableProperty.Create(nameof(BesideImageCommand), typeof(ICommand), typeof(CustomContentHeader), defaultBindingMode: BindingMode.Default);
        public static readonly BindableProperty LeftCommandProperty = BindableProperty.Create(nameof(LeftCommand), typeof(ICommand), typeof(CustomContentHeader), defaultBindingMode: BindingMode.Default);
        #endregion
        /// <summary>
        /// InitializeComponent builds the compiled XAML tree and assigns named elements such as
        /// TitleLabel, which the HasSubTitle callback relies on.
        /// </summary>
        public CustomContentHeader()
        {
            InitializeComponent();
        }
        private static void OnHasSubTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The pattern checks both filter out calls that are not for this control and extract
            // the new flag as hasSubTitle.
            if (!(bindable is CustomContentHeader customContentHeader) || !(oldValue is bool) || !(newValue is bool hasSubTitle))
            {
                return;
            }
            // When HasSubTitle is true, the title spans 1 row and leaves the second row for the
            // subtitle. When it is false, the title spans 2 rows and fills the space the subtitle
            // would use.
            Grid.SetRowSpan(customContentHeader.TitleLabel, hasSubTitle ? 1 : 2);
        }
    }
}
