/*
 * Fields for the filter page: a start entry, an end entry and a range slider for price, the same
 * trio for year, and a reference to the page itself.
 */
using Dalberex.Common.Extensions;
using Xamarin.CommunityToolkit.UI.Views;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseFiltersPage
    {
        private BrowseFiltersPage ThisPage;
        private LimitlessEntryExtension StartPrice;
        private LimitlessEntryExtension EndPrice;
        private RangeSlider RangeSlider;
        private LimitlessEntryExtension StartYear;
        private LimitlessEntryExtension EndYear;
        private RangeSlider RangeYearSlider;
    }
}
