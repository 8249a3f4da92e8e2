/*
 * A Xamarin.Forms view that shows text in LabelView alongside optional left and right images and
 * exposes its settings as bindable properties for XAML. When LeftImage changes, ImageVisibility is
 * recomputed from HasLeftImage and whether ImageManager yields a non-empty image source for that
 * image. Tapping runs TapGestureCommand, which raises TappedChanged and then passes the bound
 * TapCommand to TryExecuteCommand. The default right placeholder is chosen once from the current
 * culture's text direction.
 */
using System;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Prism.Commands;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Common.Controls
{
    public sealed partial class ImageRichLabel : ContentView
    {
        #region Class  -  Property definitions

        /// <summary>
        /// Has no default, so the left placeholder stays empty until a binding or setter supplies
        /// one.
        /// </summary>
        public static readonly BindableProperty LeftImagePlaceholderProperty =
            BindableProperty.Create(
                nameof(LeftImagePlaceholder),
                typeof(ImageSource),
                typeof(ImageRichLabel),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Static, so the container is queried once, when the type is first used: the Prism
        /// container must already hold an ICultureManager, and a later culture change does not swap
        /// the arrow. Right-to-left cultures get "left_arrow.png", left-to-right ones
        /// "right_arrow.png"; the string converts implicitly to an ImageSource.
        /// </summary>
        private static readonly ImageSource _rightImageDefault = ContainerLocator.Container.Resolve<ICultureManager>()
            .CurrentCulture.TextInfo.IsRightToLeft
            ? "left_arrow.png"
            : "right_arrow.png";

        /// <summary>
        /// The only property with a change callback, so only a LeftImage change recomputes
        /// ImageVisibility.
        /// </summary>
        public static readonly BindableProperty LeftImageProperty =
            BindableProperty.Create(
                nameof(LeftImage),
                typeof(Image),
                typeof(ImageRichLabel),
                null,
                BindingMode.Default,
                propertyChanged: OnLeftImagePropertyChanged);
        /// <summary>
        /// Defaults to true, so it reads true until LeftImage is first changed, even while
        /// HasLeftImage is false.
        /// </summary>
        public static readonly BindableProperty ImageVisibilityProperty =
            BindableProperty.Create(
                nameof(ImageVisibility),
                typeof(bool),
                typeof(ImageRichLabel),
                true,
                BindingMode.OneWay);

        /// <summary>
        /// Every instance starts from the same static default source unless a binding or setter
        /// replaces it.
        /// </summary>
        public static readonly BindableProperty RightImagePlaceholderProperty =
            BindableProperty.Create(
                nameof(RightImagePlaceholder),
                typeof(ImageSource),
                typeof(ImageRichLabel),
                _rightImageDefault,
                BindingMode.OneWay);

        public static readonly BindableProperty RightImageProperty =
            BindableProperty.Create(
                nameof(RightImage),
                typeof(Image),
                typeof(ImageRichLabel),
                null,
                BindingMode.OneWay);

        /// <summary>
        /// Read only inside the LeftImage callback, so changing it later leaves ImageVisibility as
        /// it was.
        /// </summary>
        public static readonly BindableProperty HasLeftImageProperty =
            BindableProperty.Create(
                nameof(HasLeftImage),
                typeof(bool),
                typeof(ImageRichLabel),
                false,
                BindingMode.OneWay);

        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(
                nameof(HasBorder),
                typeof(bool),
                typeof(ImageRichLabel),
                true,
                BindingMode.OneWay);

        public static readonly BindableProperty HasRightImageProperty =
            BindableProperty.Create(
                nameof(HasRightImage),
                typeof(bool),
                typeof(ImageRichLabel),
                false,
                BindingMode.OneWay);

        public static readonly BindableProperty HasBottomProperty =
            BindableProperty.Create(
                nameof(HasBottom),
                typeof(bool),
                typeof(ImageRichLabel),
                false,
                BindingMode.OneWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text),
                typeof(string),
                typeof(ImageRichLabel));

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(
                nameof(TapCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(ImageRichLabel),
                null,
                BindingMode.Default);

        #endregion

        /// <summary>
        /// A plain property, not bindable, so XAML bindings cannot target it and setting it raises
        /// no change notification.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Forwards straight to LabelView, which exists only after InitializeComponent has run in
        /// the constructor.
        /// </summary>
        public Style LabelStyle
        {
            get => LabelView.Style;
            set => LabelView.Style = value;
        }

        public ImageSource LeftImagePlaceholder
        {
            get => (ImageSource) GetValue(LeftImagePlaceholderProperty);
            set => SetValue(LeftImagePlaceholderProperty, value);
        }

        public Image LeftImage
        {
            get => (Image) GetValue(LeftImageProperty);
            set => SetValue(LeftImageProperty, value);
        }

        public bool ImageVisibility
        {
            get => (bool) GetValue(ImageVisibilityProperty);
            set => SetValue(ImageVisibilityProperty, value);
        }
        public ImageSource RightImagePlaceholder
        {
            get => (ImageSource) GetValue(RightImagePlaceholderProperty);
            set => SetValue(RightImagePlaceholderProperty, value);
        }

        public Image RightImage
        {
            get => (Image) GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }

        public bool HasLeftImage
        {
            get => (bool) GetValue(HasLeftImageProperty);
            set => SetValue(HasLeftImageProperty, value);
        }

        public bool HasBorder
        {
            get => (bool) GetValue(HasBorderProperty);
            set => SetValue(HasBorderProperty, value);
        }

        public bool HasRightImage
        {
            get => (bool) GetValue(HasRightImageProperty);
            set => SetValue(HasRightImageProperty, value);
        }

        public bool HasBottom
        {
            get => (bool) GetValue(HasBottomProperty);
            set => SetValue(HasBottomProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public System.Windows.Input.ICommand TapCommand
        {
            get => (System.Windows.Input.ICommand) GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, so bindings never get the same
        /// instance twice.
        /// </summary>
        public DelegateCommand TapGestureCommand =>
            new DelegateCommand(
                () =>
                {
                    // Subscribers are notified first, always with true, before TapCommand is
                    // handed to TryExecuteCommand.
                    TappedChanged?.Invoke(this, true);
                    TapCommand.TryExecuteCommand();
                });


        public ImageRichLabel()
        {
            InitializeComponent();
        }

        private static void OnLeftImagePropertyChanged(
            BindableObject bindable,
            object oldValue,
            object newValue)
        {
            // Callbacks are static, so the instance is recovered from the bindable argument.
            if (bindable is not ImageRichLabel control)
                return;

            var imageSource = ImageManager.GetImageSource(control.LeftImage);

            // Worked cases: HasLeftImage true and a non-empty source gives true; HasLeftImage true
            // but a null or empty source gives false; HasLeftImage false gives false whatever the
            // source.
            control.ImageVisibility = control.HasLeftImage && imageSource is {IsEmpty: false};
        }

        /// <summary>
        /// Nullable, so the tap command invokes it only when at least one handler is attached.
        /// </summary>
        public event EventHandler<bool>? TappedChanged;


    }
}
