/*
 * Renders a TintedImage by applying its TintColor to the Android ImageView as a color filter, both
 * when an element is attached and whenever TintColor or Source changes.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Dalberex.Common.Controls;
using Color = Xamarin.Forms.Color;

namespace Dalberex.Droid.Renderers
{
    public sealed class TintedImageRenderer : ImageRenderer
    {
        private TintedImage Element
        {
            get => base.Element as TintedImage;
        }

        public TintedImageRenderer(Android.Content.Context context) : base(context)
        {
        }

        private void MapTintColor()
        {
            if (this.Element == null || this.Control == null || this.Element.TintColor == Color.Default)
                return;

            // Transparent removes any tint, Color.Default above leaves the current filter
            // untouched, and any other color recolors the image with SrcIn, which keeps its alpha
            // shape.
            if (this.Element.TintColor == Color.Transparent)
            {
                if (this.Control.ColorFilter == null)
                    return;
                this.Control.ClearColorFilter();
            }
            else
            {
                var porterDuffColorFilter =
                    new PorterDuffColorFilter(this.Element.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                this.Control.SetColorFilter(porterDuffColorFilter);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
                this.MapTintColor();
            if (this.Control != null)
            {
                // Id -1 with saving disabled keeps Android from restoring this view's state by id.
                Control.Id = -1;
                Control.SaveEnabled = false;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Source changes re-apply the tint, so a newly loaded image is filtered too.
            if (e.PropertyName != TintedImage.TintColorProperty.PropertyName &&
                e.PropertyName != Image.SourceProperty.PropertyName)
                return;
            this.MapTintColor();
        }
    }
}
