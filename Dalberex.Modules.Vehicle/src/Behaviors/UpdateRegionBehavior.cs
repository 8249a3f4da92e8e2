/*
 * Moves a map to a bound MapSpan. Whichever happens second, attaching to a map or setting Region,
 * performs the move. The AssociatedObject setter applies a Region that already exists, and the
 * Region change callback applies a new span to a map that is already attached.
 */
using Dalberex.Common.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.Behaviors
{
    public sealed class UpdateRegionBehavior : BehaviorBase<Map>
    {
        public static readonly BindableProperty RegionProperty =
            BindableProperty.Create(nameof(Region), typeof(MapSpan), typeof(UpdateRegionBehavior), null,
                propertyChanged: OnRegionPropertyChanged);

        private Map _associatedObject;

        protected override Map AssociatedObject
        {
            get => _associatedObject;
            set
            {
                _associatedObject = value;

                if (_associatedObject is not null && Region is not null)
                    _associatedObject.MoveToRegion(Region);
            }
        }

        public MapSpan Region
        {
            get => (MapSpan) GetValue(RegionProperty);
            set => SetValue(RegionProperty, value);
        }

        private static void OnRegionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null new value is ignored, so clearing Region leaves the map where it is.
            if (bindable is not UpdateRegionBehavior behavior ||
                newValue is not MapSpan mapSpan)
                return;

            behavior.AssociatedObject?.MoveToRegion(mapSpan);
        }
    }
}
