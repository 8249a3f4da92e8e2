using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Dalberex.Droid.Helpers
{ 
    public static class UiExtentions
    {
        public static Bitmap ToBitmap(this View view, bool autoScale = true)
        {
            // The bitmap is always 110 x 110 px at 4 bytes per pixel (48,400 bytes), whatever the
            // view's size. Anything outside that area is cut off.
            var bitmap = Bitmap.CreateBitmap(110, 110, Bitmap.Config.Argb8888);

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
