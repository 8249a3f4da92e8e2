/*
 * Draws a tappable checkbox as a single image that sits either before or after the content and
 * swaps between a checked and an unchecked picture. Every public property with a change callback
 * except ImageSize goes through ChangeState. ChangeState writes four private properties that
 * describe a start slot and an end slot. A tap flips IsChecked, which redraws the image through
 * the same path, and only then raises CheckedChanged. Nothing calls ChangeState from the
 * constructor, so both slots stay hidden with no source until one of these properties changes.
 */
using System;
using Dalberex.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ImageCheckbox : ContentView
    {
        /// <summary>
        /// These four keys are private, so the slot state can only be set through ChangeState and
        /// the wrappers below. The public properties are the inputs; these are the result shown to
        /// the user.
        /// </summary>
        private static readonly BindableProperty _startCheckImageIsVisibleProperty = BindableProperty.Create(nameof(StartCheckImageIsVisible), typeof(bool), typeof(ImageCheckbox), false, BindingMode.OneWay);
        private static readonly BindableProperty _endCheckImageIsVisibleProperty = BindableProperty.Create(nameof(EndCheckImageIsVisible), typeof(bool), typeof(ImageCheckbox), false, BindingMode.OneWay);
        private static readonly BindableProperty _startCheckImageSourceProperty = BindableProperty.Create(nameof(StartCheckImageSource), typeof(ImageSource), typeof(ImageCheckbox), null, BindingMode.OneWay);
        private static readonly BindableProperty _endCheckImageSourceProperty = BindableProperty.Create(nameof(EndCheckImageSource), typeof(ImageSource), typeof(ImageCheckbox), null, BindingMode.OneWay);

        /// <summary>
        /// Start is the default position. A default value does not raise propertyChanged, so
        /// leaving ImagePosition unset draws nothing by itself.
        /// </summary>
        public static readonly BindableProperty ImagePositionProperty = BindableProperty.Create(nameof(ImagePosition), typeof(CheckboxImagePosition), typeof(ImageCheckbox),
                                                                                                CheckboxImagePosition.Start,
                                                                                                propertyChanged: OnImagePositionPropertyChanged);
        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(nameof(ImageSize), typeof(double), typeof(ImageCheckbox), 20d,
                                                                                            propertyChanged: OnImageSizePropertyChanged);
        public static readonly BindableProperty CheckedImageSourceProperty = BindableProperty.Create(nameof(CheckedImageSource), typeof(ImageSource), typeof(ImageCheckbox),
                                                                                                     propertyChanged: OnCheckedImageSourcePropertyChanged);
        public static readonly BindableProperty UncheckedImageSourceProperty = BindableProperty.Create(nameof(UncheckedImageSource), typeof(ImageSource), typeof(ImageCheckbox),
                                                                                                       propertyChanged: OnUncheckedImageSourcePropertyChanged);
        /// <summary>
        /// TwoWay pushes taps back to a bound source, and the callback redraws the image on every
        /// real value change, whether it came from a binding or from code.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ImageCheckbox),
                                                                                            false, BindingMode.TwoWay, propertyChanged: OnIsCheckedPropertyChanged);

        public bool StartCheckImageIsVisible
        {
            get => (bool)GetValue(_startCheckImageIsVisibleProperty);
            set => SetValue(_startCheckImageIsVisibleProperty, value);
        }
        public bool EndCheckImageIsVisible
        {
            get => (bool)GetValue(_endCheckImageIsVisibleProperty);
            set => SetValue(_endCheckImageIsVisibleProperty, value);
        }
        public ImageSource StartCheckImageSource
        {
            get => (ImageSource)GetValue(_startCheckImageSourceProperty);
            set => SetValue(_startCheckImageSourceProperty, value);
        }
        public ImageSource EndCheckImageSource
        {
            get => (ImageSource)GetValue(_endCheckImageSourceProperty);
            set => SetValue(_endCheckImageSourceProperty, value);
        }
        public CheckboxImagePosition ImagePosition
        {
            get => (CheckboxImagePosition)GetValue(ImagePositionProperty);
            set => SetValue(ImagePositionProperty, value);
        }
        public double ImageSize
        {
            get => (double)GetValue(ImageSizeProperty);
            set => SetValue(ImageSizeProperty, value);
        }
        public ImageSource CheckedImageSource
        {
            get => (ImageSource)GetValue(CheckedImageSourceProperty);
            set => SetValue(CheckedImageSourceProperty, value);
        }
        public ImageSource UncheckedImageSource
        {
            get => (ImageSource)GetValue(UncheckedImageSourceProperty);
            set => SetValue(UncheckedImageSourceProperty, value);
        }
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
        /// <summary>
        /// Raised with the new state only after a tap, not when IsChecked is set from code or a
        /// binding.
        /// </summary>
        public event EventHandler<bool> CheckedChanged;

        public ImageCheckbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call fully rewrites both slots from the values passed in, so callers hand over the
        /// changed value plus the current values of the rest.
        /// </summary>
        private static void ChangeState(ImageCheckbox imageCheckbox, CheckboxImagePosition imagePosition, ImageSource checkedImageSource, ImageSource uncheckedImageSource, bool isChecked)
        {
            switch(imagePosition)
            {
                case CheckboxImagePosition.Start:
                    // The other slot is hidden and its source cleared, so only one slot ever shows
                    // an image.
                    imageCheckbox.EndCheckImageIsVisible = false;
                    imageCheckbox.EndCheckImageSource = null;
                    imageCheckbox.StartCheckImageIsVisible = true;
                    // Example: with isChecked true this slot gets checkedImageSource; with false
                    // it gets uncheckedImageSource.
                    imageCheckbox.StartCheckImageSource = isChecked ? checkedImageSource : uncheckedImageSource;
                    break;
                case CheckboxImagePosition.End:
                    imageCheckbox.StartCheckImageIsVisible = false;
                    imageCheckbox.StartCheckImageSource = null;
                    imageCheckbox.EndCheckImageIsVisible = true;
                    imageCheckbox.EndCheckImageSource = isChecked ? checkedImageSource : uncheckedImageSource;
                    break;
                default:
                    // Any value outside Start and End lands here and throws.
                    throw new ArgumentOutOfRangeException(nameof(imagePosition), imagePosition, null);
            }
        }
        /// <summary>
        /// Fixes the position value before calling ChangeState, so this path cannot reach the
        /// throwing default case.
        /// </summary>
        private static void OnImagePositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageCheckbox imageCheckbox)
            {
                // A null or non-enum newValue falls back to Start.
                if (!(newValue is CheckboxImagePosition selected))
                {
                    selected = CheckboxImagePosition.Start;
                }
                else
                {
                    // An undefined member such as (CheckboxImagePosition)7 also becomes Start.
                    // Only this call uses the fallback; the stored ImagePosition keeps the value
                    // that was set.
                    selected = Enum.IsDefined(typeof(CheckboxImagePosition), selected) ? selected : CheckboxImagePosition.Start;
                }
                ChangeState(imageCheckbox, selected, imageCheckbox.CheckedImageSource, imageCheckbox.UncheckedImageSource, imageCheckbox.IsChecked);
            }
        }
        private static void OnImageSizePropertyChanged(BindableObject bindable, object oldValue, object newValue) { }
        private static void OnCheckedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageCheckbox imageCheckbox)
            {
                // The as cast turns any value that is not an ImageSource into null, so ChangeState
                // gets a source or null.
                ImageSource source = newValue != null ? newValue as ImageSource : null;
                // newValue is passed in directly instead of being read back, so the slot shows
                // exactly the value that raised this callback.
                ChangeState(imageCheckbox, imageCheckbox.ImagePosition, source, imageCheckbox.UncheckedImageSource, imageCheckbox.IsChecked);
            }
        }
        private static void OnUncheckedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageCheckbox imageCheckbox)
            {
                ImageSource source = newValue != null ? newValue as ImageSource : null;
                ChangeState(imageCheckbox, imageCheckbox.ImagePosition, imageCheckbox.CheckedImageSource, source, imageCheckbox.IsChecked);
            }
        }
        private static void OnIsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The bool pattern skips the redraw if newValue is not a bool.
            if (bindable is ImageCheckbox imageCheckbox && newValue is bool value)
            {
                ChangeState(imageCheckbox, imageCheckbox.ImagePosition, imageCheckbox.CheckedImageSource, imageCheckbox.UncheckedImageSource, value);
            }
        }
        
        /// <summary>
        /// Handler for the tap on the checkbox template.
        /// </summary>
        private void CheckBoxTemplateTapped(object sender, EventArgs e)
        {
            // SetValue runs OnIsCheckedPropertyChanged before returning, so the image already
            // shows the new state when the event fires.
            IsChecked = !IsChecked;
            // IsChecked is read again here, so listeners get the value now stored, such as false
            // after a tap on a checked box.
            CheckedChanged?.Invoke(this, IsChecked);
        }
    }
}
