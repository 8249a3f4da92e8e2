/*
 * Mutable drawing style with size percentages, fill colour, text, text colour, size and alignment;
 * as a struct, assigning it copies every field.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions.CalendarControl
{
    public struct Pattern
    {
        public float WidthPercent;
        public float HightPercent;
        public Color Color;
        public string Text;
        public Color TextColor;
        public float TextSize;
        public TextAlign TextAlign;
    }
}
