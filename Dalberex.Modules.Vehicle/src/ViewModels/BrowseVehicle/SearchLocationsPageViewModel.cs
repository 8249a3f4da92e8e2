/*
 * Hosts the set-location view inside a region of this page and sends its result back to the page
 * that opened it. Initialize builds a SetLocationParameters object from the incoming values and
 * attaches done and cancel actions that navigate back. It stores the object on the property and
 * only then asks the region manager to navigate, passing that same object as the region's input.
 */
using System;
using System.Reactive.Disposables;
using Core.FE.XAM.Constants;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Prism.Navigation;
using Prism.Regions;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle
{
    public sealed class SearchLocationsPageViewModel : ReactivePageViewModel
    {
        private readonly IRegionManager _regionManager;
        public SetLocationParameters SetLocationParameters { get; set; }

        public SearchLocationsPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IRegionManager regionManager) 
            : base(navigationService, cultureManager)
        {
            _regionManager = regionManager;

            // Routes the base Exceptions stream to the injected exception handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            SetLocationParameters setLocationParameters = new SetLocationParameters();

            // IsCurrentLocation stays false when the parameter is absent. It is read before the
            // criteria so that it can be copied onto them below.
            if (parameters.TryGetValue("IsCurrentLocation", out bool isCurrentLocation))
            {
                setLocationParameters.IsCurrentLocation = isCurrentLocation;
            }

            if (parameters.TryGetValue("LocationSearchCriteria", out LocationSearchCriteria locationSearchCriteria))
            {
                setLocationParameters.LocationSearchCriteria = locationSearchCriteria;

                // The key can be present with a null value, and this check avoids dereferencing
                // it.
                if (setLocationParameters.LocationSearchCriteria is not null)
                {
                    setLocationParameters.LocationSearchCriteria.IsCurrentLocation = setLocationParameters.IsCurrentLocation;
                }
            }

            setLocationParameters.DoneAction = async () =>
            {
                // The lambda reads the property rather than the local variable when it runs.
                // Whatever the region view changed on the shared object is therefore what gets
                // returned to the previous page.
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    { "IsCurrentLocation", SetLocationParameters.IsCurrentLocation },
                    { "LocationSearchCriteria", SetLocationParameters.LocationSearchCriteria }
                });
            };

            setLocationParameters.CancelAction = async () =>
            {
                // Cancelling navigates back without parameters, so the caller receives no location
                // values.
                await NavigationService.GoBackAsync();
            };

            SetLocationParameters = setLocationParameters;

            // The completion callback is empty, so the result of the region navigation is ignored
            // here.
            _regionManager.RequestNavigate(
                "SearchLocationsPageMainContentRegion",
                "Vehicle_SetLocationRegion",
                _ => { },
                new NavigationParameters
                {
                    { "InputParameters", SetLocationParameters },
                    { "IsCancellable", true }
                });
        }
    }
}
