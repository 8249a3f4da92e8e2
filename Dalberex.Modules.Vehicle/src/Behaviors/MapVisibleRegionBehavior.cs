/*
 * Keeps a map's visible region fitted around its pins, with a margin in kilometres. Once attached,
 * it re-fits the region on attach, when the ItemsSource or Pins property changes, when the items
 * source or pin collection raises a collection change, and when MarginInKm is set. Handlers on the
 * old items source are removed while the property is changing and added to the new one after the
 * change, so only the current items source is observed. AssociatedObject holds the map between
 * attach and detach and is null otherwise, which makes UpdateVisibleRegion return without doing
 * anything.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using PropertyChangingEventArgs = Xamarin.Forms.PropertyChangingEventArgs;
using System.Linq;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.Behaviors
{
    internal sealed class MapVisibleRegionBehavior : Behavior<Map>
    {
        public static readonly BindableProperty MarginInKmProperty =
            BindableProperty.Create(
                nameof(MarginInKm),
                typeof(double),
                typeof(MapVisibleRegionBehavior),
                defaultValue: 1.0,
                coerceValue: (bindable, possibleMarginInKm) =>
                {
                    // A double goes through Clamp with a lower bound of 0 and an upper bound of
                    // double.MaxValue. Anything else falls back to the default of 1.0.
                    if (possibleMarginInKm is double dbMarginInKm)
                        return dbMarginInKm.Clamp(0D, double.MaxValue);

                    return MarginInKmProperty.DefaultValue;
                });

        public Map AssociatedObject { get; set; }

        public double MarginInKm
        {
            get => (double) GetValue(MarginInKmProperty);
            set => SetValue(MarginInKmProperty, value);
        }

        /// <summary>
        /// Runs before ItemsSource is replaced, while map.ItemsSource still holds the old
        /// collection, so this is the only point where its handler can be removed.
        /// </summary>
        private void Map_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (!(sender is Map map)) return;

            if (string.Equals(e.PropertyName, Map.ItemsSourceProperty.PropertyName,
                    StringComparison.Ordinal))
                if (map.ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
                    notifyCollectionChanged.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
        }

        private void Map_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Map map)) return;

            if (string.Equals(e.PropertyName, Map.ItemsSourceProperty.PropertyName,
                StringComparison.Ordinal))
            {
                // The region is re-fitted before the new collection is subscribed; later additions
                // to it arrive through NotifyCollectionChanged_CollectionChanged.
                UpdateVisibleRegion();

                if (map.ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
                    notifyCollectionChanged.CollectionChanged += NotifyCollectionChanged_CollectionChanged;
            }

            if (string.Equals(e.PropertyName, nameof(Map.Pins), StringComparison.Ordinal))
                UpdateVisibleRegion();
        }

        private void UpdateVisibleRegion()
        {
            if (AssociatedObject is null) return;

            // The span comes from MapSpanHelpers, using this margin and the map's current pins
            // copied to an array.
            var marginInKm = MarginInKm;

            AssociatedObject.MoveToRegion(
                MapSpanHelpers.CalculateMapSpanFromPins(marginInKm,
                    AssociatedObject?.Pins.ToArray()));
        }

        private void NotifyCollectionChanged_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
            => UpdateVisibleRegion();

        protected override void OnAttachedTo(Map bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            AssociatedObject.PropertyChanging += Map_PropertyChanging;
            AssociatedObject.PropertyChanged += Map_PropertyChanged;

            // The items source and the Pins collection feed the same handler, so any change raised
            // by either re-fits the region.
            if (AssociatedObject.ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
                notifyCollectionChanged.CollectionChanged += NotifyCollectionChanged_CollectionChanged;

            if (AssociatedObject.Pins is INotifyCollectionChanged notifyPinsChanged)
                notifyPinsChanged.CollectionChanged += NotifyCollectionChanged_CollectionChanged;

            UpdateVisibleRegion();
        }

        protected override void OnDetachingFrom(Map bindable)
        {
            base.OnDetachingFrom(bindable);
            AssociatedObject.PropertyChanged -= Map_PropertyChanged;
            AssociatedObject.PropertyChanging -= Map_PropertyChanging;

            if (AssociatedObject.ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
                notifyCollectionChanged.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;

            if (AssociatedObject.Pins is INotifyCollectionChanged notifyPinsChanged)
                notifyPinsChanged.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
            // Cleared last so that UpdateVisibleRegion, if reached through a later MarginInKm
            // change, returns without touching the detached map.
            AssociatedObject = null;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Setting MarginInKm through SetValue raises this override, so a new margin re-fits
            // the region at once while a map is attached.
            if (string.Equals(propertyName, MarginInKmProperty.PropertyName, StringComparison.Ordinal))
                UpdateVisibleRegion();
        }
    }
}
