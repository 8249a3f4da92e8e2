/*
 * Maps the extended slider's custom properties onto the Android SeekBar that Xamarin.Forms
 * creates. When an element is first attached, the thumb is set from either an image or a thumb
 * color, and the filled and unfilled track colors are tinted. Later property changes re-run only
 * the matching mapping. The color mappings return early when their color is Color.Default, which
 * leaves the platform look. OnLayout re-centers the thumb vertically after every layout pass.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Dalberex.Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace Dalberex.Droid.Renderers
{
    public sealed class SliderExtensionRenderer : SliderRenderer
    {
        /// <summary>
        /// Typed view of the base element; it is null when the attached slider is not a
        /// SliderExtension.
        /// </summary>
        private SliderExtension Element
        {
            get => base.Element as SliderExtension;
        }

        public SliderExtensionRenderer(Android.Content.Context context) : base(context)
        {
        }

        private void MapSliderImage()
        {
            if (this.Element == null || this.Control == null)
                return;
            // The image name is resolved through the Xamarin.Forms ResourceManager; a blank name
            // sets a null thumb.
            this.Control.SetThumb(string.IsNullOrWhiteSpace(this.Element.SliderImage)
                ? (Drawable) null
                : ResourceManager.GetDrawable(this.Context, this.Element.SliderImage));
        }

        /// <summary>
        /// An image takes precedence: a non-blank SliderImage replaces the thumb, and ThumbColor is
        /// not applied.
        /// </summary>
        private void MapThumb()
        {
            if (!string.IsNullOrWhiteSpace(this.Element.SliderImage))
            {
                this.MapSliderImage();
                return;
            }

            this.MapThumbColor();
        }

        private void MapThumbColor()
        {
            if (this.Element == null || Control == null || this.Element.ThumbColor == Color.Default)
                return;
            var thumb = Control.Thumb;
            if (thumb == null)
                return;
            var color = this.Element.ThumbColor.ToAndroid();
            // From Android Q on, the filter is a BlendModeColorFilter, and older versions use the
            // PorterDuff overload; SrcIn keeps the thumb's shape and replaces its color.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                thumb.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcIn));
            else
                thumb.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }

        private void MapMinColor()
        {
            if (this.Element == null || (Control == null || this.Element.MinColor == Color.Default))
                return;
            // The progress tint colors the filled part of the track, left of the thumb.
            Control.ProgressTintMode = PorterDuff.Mode.SrcIn;
            Control.ProgressTintList =
                Android.Content.Res.ColorStateList.ValueOf(this.Element.MinColor.ToAndroid());
        }

        private void MapMaxColor()
        {
            if (this.Element == null || (Control == null || this.Element.MaxColor == Color.Default))
                return;
            // The progress background tint colors the part of the track that is not yet filled.
            Control.ProgressBackgroundTintMode = PorterDuff.Mode.SrcIn;
            Control.ProgressBackgroundTintList =
                Android.Content.Res.ColorStateList.ValueOf(this.Element.MaxColor.ToAndroid());
        }

        private void MapPrimaryColor()
        {
            if (this.Element == null || (Control == null || this.Element.PrimaryColor == Color.Default))
                return;

            var backgroundDrawable = Control.ProgressDrawable?.Mutate();

            if (backgroundDrawable == null)
                return;

            var color = this.Element.PrimaryColor.ToAndroid();

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                backgroundDrawable.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcIn));
            else
                backgroundDrawable.SetColorFilter(color, PorterDuff.Mode.SrcIn);


            Control.ProgressDrawable = backgroundDrawable;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Slider> e)
        {
            base.OnElementChanged(e);
            // Mapping runs only on first attach, when there was no old element; a swap from one
            // element to another is not re-mapped here.
            if (e.OldElement != null || e.NewElement == null)
                return;
            this.MapThumb();
            this.MapMaxColor();
            this.MapMinColor();
            if (this.Control != null)
            {
                // A view id of -1 with saving disabled stops Android from saving and restoring
                // this SeekBar's state by id, so one slider's position is not restored into
                // another.
                this.Control.Id = -1;
                this.Control.SaveEnabled = false;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Image and thumb color changes both go through MapThumb, so the image keeps
            // precedence.
            if (string.Equals(e.PropertyName, SliderExtension.SliderImageProperty.PropertyName,
                    StringComparison.Ordinal) || string.Equals(e.PropertyName, Slider.ThumbColorProperty.PropertyName,
                    StringComparison.Ordinal))
                MapThumb();
            else if (string.Equals(e.PropertyName, Slider.ThumbColorProperty.PropertyName, StringComparison.Ordinal))
                MapThumbColor();
            else if (string.Equals(e.PropertyName, SliderExtension.MinColorProperty.PropertyName,
                StringComparison.Ordinal))
                MapMinColor();
            else if (string.Equals(e.PropertyName, SliderExtension.MaxColorProperty.PropertyName,
                StringComparison.Ordinal))
                MapMaxColor();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean && Control != null)
            {
                var seekBar = Control;
                var thumb = seekBar.Thumb;
                if (thumb != null)
                {
                    // Centers the thumb vertically in the seek bar: a height of 48 and a thumb
                    // height of 20 give y = 24 - 10 = 14 and bounds from 14 to 34. The left edge
                    // stays where the base layout placed it, and checked arithmetic throws on
                    // overflow.
                    var y = seekBar.Height / 2 - thumb.IntrinsicHeight / 2;
                    checked
                    {
                        thumb.SetBounds(thumb.Bounds.Left, y, thumb.Bounds.Left + thumb.IntrinsicWidth,
                            y + thumb.IntrinsicHeight);
                        return;
                    }
                }
            }
        }
    }
}
