using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Dalberex.Droid.Helpers
{ 
    public static class UiExtentions
    {
        public static Bitmap ToBitmap(this View view, bool autoScale = true)
        {
            // The bitmap takes the view's laid-out size at 4 bytes per pixel, so the whole view is
            // drawn into it.
            var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);

            // The background is drawn first so that the view's own content lands on top of it.
            if(view.Background is Drawable background)
                background.Draw(canvas);
            else
                canvas.DrawColor(Color.Transparent);

            view.Draw(canvas);

            return bitmap;
        }
    }
}
