/*
 * Event data for a map tap, holding the ExtPin passed in; the property stays settable after
 * construction.
 */
using System;
using Dalberex.Common.Controls;
using Xamarin.Forms.Maps;

namespace Dalberex.Common.Events
{
    public class MapTappedEventArgs : EventArgs
    {
        public ExtPin ExtPin { get; set; }

        public MapTappedEventArgs(ExtPin extPin)
        {
            ExtPin = extPin;
        }
    }
}
