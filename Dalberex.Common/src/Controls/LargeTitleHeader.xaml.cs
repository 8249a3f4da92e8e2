/*
 * Builds a one-row header view with a start-aligned image, a large title label and an end-aligned
 * button, laid out through named elements from the companion XAML. Bindable properties hold the
 * header's settings. The constructor applies the layout their defaults imply, and later change
 * callbacks for the side margin, header height and image visibility rework wrapper padding and
 * vertical options. The side-margin and image-visibility callbacks share one rule for the title's
 * left padding, so they must be kept in step. Any Style given to the title or button first loses
 * its layout and text setters in CleanStyle, so the header keeps control of placement and content.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Windows.Input;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class LargeTitleHeader : ContentView
    {
        /// <summary>
        /// Sets the image and title wrappers' left padding and the button wrapper's right padding
        /// until SideMarginsWidth changes. It also stays the title's fixed gap after the image
        /// while the image is shown.
        /// </summary>
        private const double DefaultSideMarginsWidth = 20;
        /// <summary>
        /// A negative value means no fixed height: OnHeaderHeightRequestPropertyChanged centres the
        /// rows for any value below zero, and only zero or more stretches them.
        /// </summary>
        private const double DefaultHeaderHeight = -1;
        private const double DefaultStartAlignedImageSize = 32;
        private const int LargeTitleStartPadding = 20;
        /// <summary>
        /// These backing fields hold the same Style instance the element received, after CleanStyle
        /// has removed its layout and text setters.
        /// </summary>
        private Style _largeTitleStyle;
        private IList<string> _largeTitleStyleClass;
        private Style _endAlignedButtonStyle;
        private IList<string> _endAlignedButtonStyleClass;

        public Style LargeTitleStyle
        {
            get => _largeTitleStyle;
            set
            {
                // Cleaning runs before the label gets the style, so margin, alignment, padding and
                // text setters never reach the label. A null value skips cleaning and is still
                // handed to the label and stored.
                CleanStyle(ControlType.LargeTitle, value);
                LargeTitleLabel.Style = value;
                _largeTitleStyle = value;
            }
        }

        /// <summary>
        /// Lets XAML give the class names as one string. The list goes to the label unchanged, with
        /// none of the setter stripping done for LargeTitleStyle.
        /// </summary>
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> LargeTitleStyleClass
        {
            get => _largeTitleStyleClass;
            set
            {
                LargeTitleLabel.StyleClass = value;
                _largeTitleStyleClass = value;
            }
        }

        public Style EndAlignedButtonStyle
        {
            get => _endAlignedButtonStyle;
            set
            {
                // Same cleaning as the title style. The button is passed as the EndAlignmentLabel
                // kind, which clears the range check in CleanStyle.
                CleanStyle(ControlType.EndAlignmentLabel, value);
                EndAlignedButton.Style = value;
                _endAlignedButtonStyle = value;
            }
        }

        /// <summary>
        /// Class names go to the button as given. Setters from style classes are not stripped, so
        /// they can still set margin or alignment.
        /// </summary>
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> EndAlignedButtonStyleClass
        {
            get => _endAlignedButtonStyleClass;
            set
            {
                EndAlignedButton.StyleClass = value;
                _endAlignedButtonStyleClass = value;
            }
        }

        /// <summary>
        /// A change reworks the wrapper paddings in OnSideMarginsWidthPropertyChanged. The default
        /// of 20 equals the paddings the constructor sets, so the unchanged default needs no
        /// callback.
        /// </summary>
        public static readonly BindableProperty SideMarginsWidthProperty =
            BindableProperty.Create(
                nameof(SideMarginsWidth),
                typeof(double),
                typeof(LargeTitleHeader),
                DefaultSideMarginsWidth,
                propertyChanged: OnSideMarginsWidthPropertyChanged);

        public double SideMarginsWidth
        {
            get => (double) GetValue(SideMarginsWidthProperty);
            set => SetValue(SideMarginsWidthProperty, value);
        }

        /// <summary>
        /// In the shown code this value only picks vertical options in its change handler. Zero or
        /// more stretches the stack and wrappers, and the default -1 keeps them centred.
        /// </summary>
        public static readonly BindableProperty HeaderHeightRequestProperty =
            BindableProperty.Create(
                nameof(HeaderHeightRequest),
                typeof(double),
                typeof(LargeTitleHeader),
                DefaultHeaderHeight,
                propertyChanged: OnHeaderHeightRequestPropertyChanged);

        public double HeaderHeightRequest
        {
            get => (double) GetValue(HeaderHeightRequestProperty);
            set => SetValue(HeaderHeightRequestProperty, value);
        }

        public static readonly BindableProperty IsLargeTitleVisibleProperty =
            BindableProperty.Create(
                nameof(IsLargeTitleVisible),
                typeof(bool),
                typeof(LargeTitleHeader),
                true,
                propertyChanged: OnIsLargeTitleVisiblePropertyChanged);

        public bool IsLargeTitleVisible
        {
            get => (bool) GetValue(IsLargeTitleVisibleProperty);
            set => SetValue(IsLargeTitleVisibleProperty, value);
        }

        public static readonly BindableProperty LargeTitleTextProperty =
            BindableProperty.Create(
                nameof(LargeTitleText),
                typeof(string),
                typeof(LargeTitleHeader),
                string.Empty,
                propertyChanged: OnLargeTitleTextPropertyChanged);

        public string LargeTitleText
        {
            get => (string) GetValue(LargeTitleTextProperty);
            set => SetValue(LargeTitleTextProperty, value);
        }

        public static readonly BindableProperty LargeTitleCommandProperty =
            BindableProperty.Create(
                nameof(LargeTitleCommand),
                typeof(ICommand),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public ICommand LargeTitleCommand
        {
            get => (ICommand) GetValue(LargeTitleCommandProperty);
            set => SetValue(LargeTitleCommandProperty, value);
        }

        public static readonly BindableProperty LargeTitleCommandParameterProperty =
            BindableProperty.Create(
                nameof(LargeTitleCommandParameter),
                typeof(object),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public object LargeTitleCommandParameter
        {
            get => GetValue(LargeTitleCommandParameterProperty);
            set => SetValue(LargeTitleCommandParameterProperty, value);
        }

        /// <summary>
        /// Toggling this moves the title, because OnIsStartAlignedImageVisiblePropertyChanged
        /// switches the title wrapper's left padding between the fixed gap and SideMarginsWidth.
        /// </summary>
        public static readonly BindableProperty IsStartAlignedImageVisibleProperty =
            BindableProperty.Create(
                nameof(IsStartAlignedImageVisible),
                typeof(bool),
                typeof(LargeTitleHeader),
                true,
                propertyChanged: OnIsStartAlignedImageVisiblePropertyChanged);

        public bool IsStartAlignedImageVisible
        {
            get => (bool) GetValue(IsStartAlignedImageVisibleProperty);
            set => SetValue(IsStartAlignedImageVisibleProperty, value);
        }

        public static readonly BindableProperty StartAlignedImageSourceProperty =
            BindableProperty.Create(
                nameof(StartAlignedImageSource),
                typeof(ImageSource),
                typeof(LargeTitleHeader),
                defaultValue: null,
                propertyChanged: OnStartAlignedImageSourcePropertyChanged);

        public ImageSource StartAlignedImageSource
        {
            get => (ImageSource) GetValue(StartAlignedImageSourceProperty);
            set => SetValue(StartAlignedImageSourceProperty, value);
        }

        public static readonly BindableProperty StartAlignedImageCommandProperty =
            BindableProperty.Create(
                nameof(StartAlignedImageCommand),
                typeof(ICommand),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public ICommand StartAlignedImageCommand
        {
            get => (ICommand) GetValue(StartAlignedImageCommandProperty);
            set => SetValue(StartAlignedImageCommandProperty, value);
        }

        public static readonly BindableProperty StartAlignedImageCommandParameterProperty =
            BindableProperty.Create(
                nameof(StartAlignedImageCommandParameter),
                typeof(object),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public object StartAlignedImageCommandParameter
        {
            get => GetValue(StartAlignedImageCommandParameterProperty);
            set => SetValue(StartAlignedImageCommandParameterProperty, value);
        }

        public static readonly BindableProperty StartAlignedImageSizeRequestProperty =
            BindableProperty.Create(
                nameof(StartAlignedImageSizeRequest),
                typeof(double),
                typeof(LargeTitleHeader),
                DefaultStartAlignedImageSize,
                propertyChanged: OnStartAlignedImageSizeRequestPropertyChanged);

        public double StartAlignedImageSizeRequest
        {
            get => (double) GetValue(StartAlignedImageSizeRequestProperty);
            set => SetValue(StartAlignedImageSizeRequestProperty, value);
        }

        public static readonly BindableProperty IsEndAlignedButtonVisibleProperty =
            BindableProperty.Create(
                nameof(IsEndAlignedButtonVisible),
                typeof(bool),
                typeof(LargeTitleHeader),
                true,
                propertyChanged: OnIsEndAlignedButtonVisiblePropertyChanged);

        public bool IsEndAlignedButtonVisible
        {
            get => (bool) GetValue(IsEndAlignedButtonVisibleProperty);
            set => SetValue(IsEndAlignedButtonVisibleProperty, value);
        }

        public static readonly BindableProperty EndAlignedTextProperty =
            BindableProperty.Create(
                nameof(EndAlignedText),
                typeof(string),
                typeof(LargeTitleHeader),
                string.Empty,
                propertyChanged: OnEndAlignedTextPropertyChanged);

        public string EndAlignedText
        {
            get => (string) GetValue(EndAlignedTextProperty);
            set => SetValue(EndAlignedTextProperty, value);
        }

        public static readonly BindableProperty EndAlignedImageCommandProperty =
            BindableProperty.Create(
                nameof(EndAlignedImageCommand),
                typeof(ICommand),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public ICommand EndAlignedImageCommand
        {
            get => (ICommand) GetValue(EndAlignedImageCommandProperty);
            set => SetValue(EndAlignedImageCommandProperty, value);
        }

        public static readonly BindableProperty EndAlignedImageCommandParameterProperty =
            BindableProperty.Create(
                nameof(EndAlignedImageCommandParameter),
                typeof(object),
                typeof(LargeTitleHeader),
                defaultValue: null);

        public object EndAlignedImageCommandParameter
        {
            get => GetValue(EndAlignedImageCommandParameterProperty);
            set => SetValue(EndAlignedImageCommandParameterProperty, value);
        }

        public LargeTitleHeader()
        {
            InitializeComponent();
            // Xamarin.Forms does not run change callbacks for a property's default value, so these
            // lines set the layout the defaults imply. HeaderHeightRequest -1 gives centred rows.
            // SideMarginsWidth 20 with the image visible gives 20-unit side paddings and a 20-unit
            // title gap.
            MainStackLayout.VerticalOptions = LayoutOptions.Center;
            StartAlignedImageWrapper.VerticalOptions = LayoutOptions.Center;
            StartAlignedImageWrapper.Padding = new Thickness(DefaultSideMarginsWidth, 0, 0, 0);
            LargeTitleLabelWrapper.VerticalOptions = LayoutOptions.Center;
            LargeTitleLabelWrapper.Padding = new Thickness(DefaultSideMarginsWidth, 0, 0, 0);
            EndAlignedButtonWrapper.VerticalOptions = LayoutOptions.Center;
            EndAlignedButtonWrapper.Padding = new Thickness(0, 0, DefaultSideMarginsWidth, 0);
        }

        /// <summary>
        /// Names the element a style is being cleaned for. CleanStyle accepts only these two
        /// members and removes the same setters for both.
        /// </summary>
        private enum ControlType
        {
            LargeTitle,
            EndAlignmentLabel
        }

        /// <summary>
        /// Removes from the given Style every setter whose property name matches one of the listed
        /// layout or text properties. This lets the header's own padding, options and bound text
        /// win over a supplied style.
        /// </summary>
        private static void CleanStyle(ControlType controlType, Style styleToClean)
        {
            var propertyNamesToRemove = new[]
            {
                View.MarginProperty.PropertyName,
                View.HorizontalOptionsProperty.PropertyName,
                View.VerticalOptionsProperty.PropertyName,
                Xamarin.Forms.Layout.PaddingProperty.PropertyName,
                Label.TextProperty.PropertyName,
                Label.FormattedTextProperty.PropertyName,
                Label.HorizontalTextAlignmentProperty.PropertyName,
                Label.VerticalTextAlignmentProperty.PropertyName
            };
            // Any other value, such as an out-of-range integer cast to the enum, throws. Because
            // this check comes first, it throws even when the style is null.
            if (controlType != ControlType.LargeTitle && controlType != ControlType.EndAlignmentLabel)
            {
                throw new ArgumentOutOfRangeException(nameof(controlType), controlType, default);
            }

            if (styleToClean == null)
            {
                // A null style is not an error. There is nothing to strip, and the caller still
                // assigns the null.
                return;
            }

            // Matching setters are copied into a list first, because removing from Setters while
            // enumerating it would fail. The Style is changed in place, so every element sharing
            // this instance also loses these setters.
            var settersToRemove = styleToClean.Setters.Where(setter => propertyNamesToRemove.Contains(setter.Property.PropertyName)).ToList();
            foreach (var setter in settersToRemove)
            {
                styleToClean.Setters.Remove(setter);
            }
        }

        private static void OnSideMarginsWidthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Acts only when the sender is this control and both the old and new values are
            // doubles; otherwise the change is ignored.
            if (bindable is LargeTitleHeader largeTitleHeader &&
                oldValue is double &&
                newValue is double newSideMargins)
            {
                // Example: SideMarginsWidth 12 gives the image wrapper left padding 12 and the
                // button wrapper right padding 12. The top, bottom and opposite sides stay 0.
                largeTitleHeader.StartAlignedImageWrapper.Padding = new Thickness(newSideMargins, 0, 0, 0);
                largeTitleHeader.EndAlignedButtonWrapper.Padding = new Thickness(0, 0, newSideMargins, 0);
                // While the image is shown, the title keeps the fixed 20-unit gap set by the
                // visibility handler. Only with the image hidden does the title sit at the edge
                // and take the new margin, for example left padding 12.
                if (!largeTitleHeader.IsStartAlignedImageVisible)
                {
                    largeTitleHeader.LargeTitleLabelWrapper.Padding = new Thickness(newSideMargins, 0, 0, 0);
                }
            }
        }

        private static void OnIsLargeTitleVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnLargeTitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnHeaderHeightRequestPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is LargeTitleHeader largeTitleHeader &&
                oldValue is double &&
                newValue is double newHeaderHeight)
            {
                // Zero counts as a fixed height. A request of 0 stretches every row with
                // FillAndExpand, while the default -1 or any other negative value centres them.
                if (newHeaderHeight >= 0)
                {
                    // All four elements switch together so the stack and its three wrappers fill
                    // the same height. Leaving one centred would misalign it against the others.
                    largeTitleHeader.MainStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                    largeTitleHeader.StartAlignedImageWrapper.VerticalOptions = LayoutOptions.FillAndExpand;
                    largeTitleHeader.LargeTitleLabelWrapper.VerticalOptions = LayoutOptions.FillAndExpand;
                    largeTitleHeader.EndAlignedButtonWrapper.VerticalOptions = LayoutOptions.FillAndExpand;
                }
                else
                {
                    // Restores the centred layout the constructor sets, so a negative request
                    // after a fixed one returns the header to its starting state.
                    largeTitleHeader.MainStackLayout.VerticalOptions = LayoutOptions.Center;
                    largeTitleHeader.StartAlignedImageWrapper.VerticalOptions = LayoutOptions.Center;
                    largeTitleHeader.LargeTitleLabelWrapper.VerticalOptions = LayoutOptions.Center;
                    largeTitleHeader.EndAlignedButtonWrapper.VerticalOptions = LayoutOptions.Center;
                }
            }
        }

        private static void OnIsStartAlignedImageVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Acts only when the sender is this control and both values are bools.
            if (bindable is LargeTitleHeader largeTitleHeader &&
                oldValue is bool &&
                newValue is bool newIsStartAlignedImageVisible)
            {
                // When visible, the title follows the image with the fixed 20-unit gap, whatever
                // SideMarginsWidth is. When hidden, it takes SideMarginsWidth, so a margin of 12
                // gives left padding 12. This mirrors the branch in
                // OnSideMarginsWidthPropertyChanged, and the two must change together.
                largeTitleHeader.LargeTitleLabelWrapper.Padding = newIsStartAlignedImageVisible
                    ? new Thickness(DefaultSideMarginsWidth, 0, 0, 0)
                    : new Thickness(largeTitleHeader.SideMarginsWidth, 0, 0, 0);
            }
        }

        private static void OnStartAlignedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnStartAlignedImageSizeRequestPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnIsEndAlignedButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void OnEndAlignedTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private void StartAlignedImageWrapper_Tapped(object sender, EventArgs e)
        {
        }

        private void LargeTitleLabelWrapper_Tapped(object sender, EventArgs e)
        {
        }

        private void EndAlignedButtonWrapper_Tapped(object sender, EventArgs e)
        {
        }
    }
}
