/*
 * A color drawable that fills its bounds with its solid color and then paints the text of its
 * Pattern on top, positioned by the pattern's TextAlign flags. Pattern must be set before the
 * drawable is drawn, because Draw reads its text, color, size and alignment on each call. Without
 * alignment flags the text is placed at the top-left corner.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Dalberex.Common.Extensions.CalendarControl;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Android.Graphics.Color;

namespace Dalberex.Droid.Renderers
{
    public sealed class TextDrawable : ColorDrawable
    {
        private readonly Paint _paint;

        public Pattern Pattern { get; set; }

        public TextDrawable(Color color) : base(color)
        {
            _paint = new Paint(PaintFlags.AntiAlias);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.TextAlign = Paint.Align.Left;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            _paint.Color = Pattern.TextColor.ToAndroid();

            // TextSize is in scaled pixels and is converted using the display metrics. A size of
            // zero or less falls back to 12sp.
            _paint.TextSize = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp,
                Pattern.TextSize > 0 ? Pattern.TextSize : 12, Forms.Context.Resources!.DisplayMetrics);
            var textBounds = new Rect();
            _paint.GetTextBounds(Pattern.Text, 0, Pattern.Text.Length, textBounds);

            var textAlign = Pattern.TextAlign;
            var x = Bounds.Left;

            if ((textAlign & TextAlign.HCenter) == TextAlign.HCenter)
            {
                x = Bounds.CenterX() - Math.Abs(textBounds.CenterX());
            }
            else if ((textAlign & TextAlign.Right) == TextAlign.Right)
            {
                x = Bounds.Right - textBounds.Width();
            }

            // Text bounds are measured from the baseline, so Top is negative. With Bounds.Top 0
            // and textBounds.Top -30, the baseline lands at y 30 and the top of the text meets the
            // drawable's top edge.
            var y = Bounds.Top + Math.Abs(textBounds.Top);

            if ((textAlign & TextAlign.VCenter) == TextAlign.VCenter)
            {
                // With textBounds.Top -30 and Bottom 6, the text's CenterY is -12, so the baseline
                // sits 12 pixels below the drawable's vertical center.
                y = Bounds.CenterY() + Math.Abs(textBounds.CenterY());
            }
            else if ((textAlign & TextAlign.Bottom) == TextAlign.Bottom)
            {
                y = Bounds.Bottom - Math.Abs(textBounds.Bottom);
            }

            canvas.DrawText(Pattern.Text.ToCharArray(), 0, Pattern.Text.Length, x, y, _paint);
        }
    }
}
