/*
 * Throttles location search while the user types. A call starts a 500 ms wait, and calls arriving
 * during it are ignored. Afterwards the map is hidden and up to five matches for the query fill
 * SuggestedLocations.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    public sealed class UpdateSuggestedLocationsCommandHandler : BaseCommandHandler<CarLocationPageViewModel>
    {
        /// <summary>
        /// True when no wait is pending; cleared when a wait starts and set again once its
        /// continuation runs.
        /// </summary>
        private bool _timeElapsed = true;
        
        public UpdateSuggestedLocationsCommandHandler(CarLocationPageViewModel context) : base(nameof(Vehicle), nameof(UpdateSuggestedLocationsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            if (!_timeElapsed || !Context.SearchQueryChangedByUser)
            {
                return;
            }
            
            _timeElapsed = false;
            // The continuation runs on the synchronization context current at this call, and it
            // reads SearchQuery after the delay, so text typed during the wait is searched.
            await Task.Delay(500).ContinueWith(async task =>
            {
                _timeElapsed = true;
                
                Context.ShowMap = false;

                var suggestedLocations = await Context.LocationService.Search(new SearchQuery { Query = Context.SearchQuery, Limit = 5, Country = "eg" });
                Context.SuggestedLocations = new System.Collections.ObjectModel.ObservableCollection<Common.Models.Address.AddressDetail>(suggestedLocations);
            }, TaskScheduler.FromCurrentSynchronizationContext()); 
        }
    }
}
