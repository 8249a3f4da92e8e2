/*
 * Holds two reactive map settings, a search-marker visibility flag and the visible map region,
 * which raise change notifications when assigned.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class BrowseMapViewModel : ReactiveObject
    {
        [Reactive]
        public bool SearchedLocationVisibility { get; set; }

        [Reactive]
        public MapSpan MapSpan { get; set; }
    }
}
