/*
 * Takes an owner trip's details and the vehicle's details from the navigation parameters, then
 * passes both on unchanged to the "Trip_EndTrip" page when the inspection begins. Initialize has
 * to run before the command, or the null defaults are sent on. The constructor pushes the
 * command's errors into the Exceptions stream, which the injected handler subscribes to. It also
 * ties the page's busy state to whether any command is running.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive;
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Prism.Commands;


namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
  public sealed class DropOffInstructionsPageViewModel : ReactivePageViewModel
  {
    #region --- Public Properties ---

    [Reactive]
    public OwnerTripDetails TripDetails { get; set; }

    [Reactive]
    public BrowseVehicleDetails VehicleDetails { get; set; }

    #endregion


    #region --- Public Commands ---
    public ReactiveCommand<Unit, Unit> BeginInspectionCommand { get; }

    #endregion


    #region --- Constructors ---

    public DropOffInstructionsPageViewModel(INavigationService navigationService,
                                            ICultureManager cultureManager,
                                            IExceptionHandler exceptionHandler)
      : base(navigationService, cultureManager)
    {
      // The subscription is disposed with Disposal, so the handler stops receiving errors when the
      // view model is torn down.
      Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

      #region --- Initialize Commands ---
      BeginInspectionCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteBeginInspectionCommand, NoCommandsIsExecuting, Exceptions);
      #endregion


      #region --- Setup Property Changed Delegates ---
      SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
      #endregion
    }

    #endregion

    #region --- Overrides ---
    [SuppressMessage("ReSharper", "ParameterHidesMember")]
    public override void Initialize(INavigationParameters parameters)
    {
      base.Initialize(parameters);

      // Each key is optional. If a key is missing, the property keeps its previous value, which is
      // null on first load, and that null is what gets forwarded.
      if (parameters.TryGetValue("TripDetails", out OwnerTripDetails tripDetails))
      {
        TripDetails = tripDetails;
      }

      if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetails))
      {
        VehicleDetails = vehicleDetails;
      }
    }

    #endregion

    #region --- Command Implementations
    private async Task ExecuteBeginInspectionCommand()
    {
      // The keys match the ones read in Initialize, so the next page can read the same two objects
      // the same way.
      await NavigationService.NavigateAsync("Trip_EndTrip", new NavigationParameters
      {
        { "TripDetails", TripDetails },
        { "VehicleDetails", VehicleDetails }
      });
    }
    #endregion
  }
}
