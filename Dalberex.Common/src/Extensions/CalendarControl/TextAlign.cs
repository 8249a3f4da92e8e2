/*
 * Bit flags for text placement: horizontal bits 0x01, 0x02, 0x04 and vertical bits 0x08, 0x10,
 * 0x20. Each combined member ORs one of each, so Middle = 0x10 | 0x02 = 0x12.
 */
using System;

namespace Dalberex.Common.Extensions.CalendarControl
{
    [Flags]
    public enum TextAlign
    {
        Left = 0x01,
        /// <summary>
        /// Horizontal Align center
        /// </summary>
        HCenter = 0x02,
        Right = 0x04,
        Top = 0x08,
        /// <summary>
        /// Vertical Align Center
        /// </summary>
        VCenter = 0x10,
        Bottom = 0x20,
        LeftTop = Left | Top,
        LeftCenter = Left | VCenter,
        LeftBottom = Left | Bottom,
        CenterTop = Top | HCenter,
        Middle = VCenter | HCenter,
        CenterBottom = Bottom | HCenter,
        RightTop = Right | Top,
        RightCenter = Right | VCenter,
        RightBottom = Right | Bottom
    }
}
