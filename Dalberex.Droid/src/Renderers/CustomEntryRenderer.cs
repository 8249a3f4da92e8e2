/*
 * An Android renderer for the Xamarin.Forms Entry that replaces the native text box background
 * with a transparent color drawable once the base renderer has set up the element.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Color = Android.Graphics.Color;
using Android.Views;

namespace Dalberex.Droid.Renderers
{
    public sealed class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control stays null until the base call has created the native view, so the
            // background is only replaced when a view exists.
            if (Control != null)
            {
                Control.Background = new ColorDrawable(Color.Transparent);
            }
        }
    }
}
