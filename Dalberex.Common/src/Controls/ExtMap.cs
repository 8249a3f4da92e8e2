/*
 * Map control that holds extra bindable state for view models: the visible region, the pin
 * colours, a custom pin collection, the selected pin and a selection command, plus a tap event.
 * Each property is a thin wrapper over its BindableProperty, so bindings and styles go through
 * GetValue and SetValue. The shown code only stores these values and attaches no change callbacks.
 */
using Dalberex.Common.Events;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dalberex.Common.Controls
{
    public sealed class ExtMap : Map
    {
        /// <summary>
        /// Handler shape for MapClick, with the tap details carried in MapTappedEventArgs.
        /// </summary>
        public delegate void MapTappedEventHandler(object sender, MapTappedEventArgs e);

        /// <summary>
        /// The default is created for each instance from the application resource keyed
        /// DefaultLocation, so Application.Current must already exist; if that resource is not a
        /// MapSpan, the as cast gives null. TwoWay lets region changes written by the control flow
        /// back to the bound source.
        /// </summary>
        public static readonly BindableProperty MapSpanProperty = BindableProperty.Create(nameof(MapSpan),
            typeof(MapSpan), typeof(ExtMap), defaultBindingMode: BindingMode.TwoWay,
            defaultValueCreator: bindable => Application.Current.Resources["DefaultLocation"] as MapSpan);

        public static readonly BindableProperty PinSelectedCommandProperty = BindableProperty.Create(nameof(PinSelectedCommand),
            typeof(System.Windows.Input.ICommand), typeof(ExtMap));
        public static readonly BindableProperty SelectedPinColorProperty = BindableProperty.Create(nameof(SelectedPinColor),
            typeof(Color), typeof(ExtMap), Color.DarkRed);
        public static readonly BindableProperty UnSelectedPinColorProperty = BindableProperty.Create(nameof(UnSelectedPinColor),
            typeof(Color), typeof(ExtMap), Color.Red);
        public static readonly BindableProperty CustomPinsProperty = BindableProperty.Create(nameof(CustomPins),
            typeof(System.Collections.Generic.IEnumerable<ExtPin>), typeof(ExtMap));
        /// <summary>
        /// TwoWay with a null default, so no pin is selected until one side sets it.
        /// </summary>
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin),
            typeof(ExtPin), typeof(ExtMap), null, BindingMode.TwoWay);
        public MapSpan MapSpan
        {
            get => (MapSpan)GetValue(MapSpanProperty);
            set => SetValue(MapSpanProperty, value);
        }
        public Color SelectedPinColor
        {
            get => (Color)GetValue(SelectedPinColorProperty);
            set => SetValue(SelectedPinColorProperty, value);
        }
        public Color UnSelectedPinColor
        {
            get => (Color)GetValue(UnSelectedPinColorProperty);
            set => SetValue(UnSelectedPinColorProperty, value);
        }

        public System.Collections.Generic.IEnumerable<ExtPin> CustomPins
        {
            get => (System.Collections.Generic.IEnumerable<ExtPin>)GetValue(CustomPinsProperty);
            set => SetValue(CustomPinsProperty, value);
        }
        public ExtPin SelectedPin
        {
            get => (ExtPin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }
        public System.Windows.Input.ICommand PinSelectedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(PinSelectedCommandProperty);
            set => SetValue(PinSelectedCommandProperty, value);
        }

        public event MapTappedEventHandler MapClick;

    }
}
