/*
 * Drives a two-tab search pop-up where the user picks a location and a booking date range, then
 * returns both to whoever opened it. InitializeAsync stores the caller's dismiss callback and
 * loads high seasons, and OnNavigatedTo, on a new navigation, builds fresh location and date
 * parameter objects from the incoming navigation parameters. Two reactive pipelines watch the
 * selected tab together with the matching parameter object and load the matching region into the
 * page's main content region, passing that object in. Reset replaces the parameters of the active
 * tab only. Save hands the location flag, GPS area and date range to the dismiss callback once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using EnumsNET;
using Humanizer;
using Prism.Navigation;
using Prism.Regions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;
    /// <summary>
    /// Result type is a nullable tuple of current-location flag, GPS area and selected booking date
    /// range.
    /// </summary>
    public sealed class SearchLocationAndDatesPageViewModel : ReactivePageViewModel, IResultPageViewModel<(bool IsCurrentLocation, GpsArea GpsArea, SelectionRange BookingDatesRange)?>
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;
        private readonly ILookups _lookups;
        /// <summary>
        /// Tab positions compared against SelectedIndex: 0 shows the location region, 1 the dates
        /// region.
        /// </summary>
        private const int LocationTabIndex = 0;
        private const int DatesTabIndex = 1;

        public SearchLocationAndDatesPageViewModel(
            INavigationService navigationService, 
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IRegionManager regionManager,
            IPopUpService popUpService,
            ILookups lookups) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            _lookups = lookups;
            // WhenAnyValue emits the current value immediately and then on every change, so both
            // pipelines below are live as soon as construction finishes.
            var selectedIndex = this.WhenAnyValue(vm => vm.SelectedIndex);
            var vehicleLocationParametersObservable = this.WhenAnyValue(vm => vm.SetLocationParameters);
            var bookingDatesObservable = this.WhenAnyValue(vm => vm.SetDatesParameters);
            // CombineLatest pairs the latest tab index with the latest location object, and the
            // filter lets pairs through only while tab 0 is selected. For example, switching from
            // tab 1 to 0 emits (0, current object) and reloads the location region.
            selectedIndex.CombineLatest(vehicleLocationParametersObservable).Where(changed => changed.Item1 == LocationTabIndex)
                .Subscribe(changed =>
                           {
                               var vehicleLocation = changed.Item2;
                               // The check reads the property, not the emitted value. While it is
                               // still null, a default object is assigned and the method returns.
                               // That assignment re-emits through this same pipeline, and the
                               // second pass navigates with a non-null object.
                               if (SetLocationParameters == null)
                               {
                                   SetLocationParameters = new SetLocationParameters();
                                   return;
                               }
                               // Any later replacement of SetLocationParameters while this tab is
                               // shown, such as a reset, reloads the region with the new object.
                               regionManager.RequestNavigate("SearchLocationAndDatesPageMainContentRegion"
                                                             , "Vehicle_SetLocationRegion", _ =>
                                                                                                          {
                                                                                                          }
                                                             , new NavigationParameters
                                                               {
                                                                   {"InputParameters", vehicleLocation},
                                                                   {"IsCancellable", false}
                                                               });
                           }).DisposeWith(Disposal);

            selectedIndex.CombineLatest(bookingDatesObservable).Where(changed => changed.Item1 == DatesTabIndex)
                .Subscribe(changed =>
                           {
                               var bookingDates = changed.Item2;
                               if (SetDatesParameters == null)
                               {
                                   // HighSeasons is read at this moment; it stays null until
                                   // InitializeAsync has awaited the lookup.
                                   SetDatesParameters = new SetDatesParameters(HighSeasons);
                                   return;
                               }
                               regionManager.RequestNavigate("SearchLocationAndDatesPageMainContentRegion"
                                                             , "Vehicle_SetDatesRegion", _ =>
                                                                                                  {
                                                                                                  }
                                                             , new NavigationParameters
                                                               {
                                                                   {"InputParameters", bookingDates},
                                                                   {"IsCancellable", false}
                                                               });
                           }).DisposeWith(Disposal);
            
            // Errors from both commands are routed into Exceptions below, so they all end up in
            // the exception handler.
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);
            // Reset can run only while no registered command is executing, which keeps it from
            // overlapping a save.
            ResetCommand = ReactiveCommand.Create(ExecuteResetCommand, NoCommandsIsExecuting);
            ResetCommand.ThrownExceptions.Subscribe(Exceptions);
            SaveCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSaveCommand, NoCommandsIsExecuting,
                Exceptions);
            // The page's busy state follows whether any registered command is running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(ResetCommand.IsExecuting,  SaveCommand.IsExecuting);
        }
        /// <summary>
        /// Filled by InitializeAsync and passed into every new SetDatesParameters.
        /// </summary>
        public List<HighSeason> HighSeasons { get; set; }
        [Reactive] public int SelectedIndex { get; set; }
        [Reactive] public SetLocationParameters SetLocationParameters { get; set; }
        [Reactive] public SetDatesParameters SetDatesParameters { get; set; }
        public ReactiveCommand<Unit, Unit> ResetCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; }

        private void ExecuteResetCommand()
        {
            // Only the tab that is showing is reset. Any other index leaves both parameter objects
            // unchanged.
            switch (SelectedIndex)
            {
                case LocationTabIndex:
                    // DoneAction is carried over so the location region can still trigger a save
                    // after a reset.
                    SetLocationParameters = new SetLocationParameters
                    {
                        IsCurrentLocation = false,
                        LocationSearchCriteria = null,
                        DoneAction = SetLocationParameters?.DoneAction
                    };
                    break;
                case DatesTabIndex:
                    SetDatesParameters = new SetDatesParameters(HighSeasons)
                    {
                        BookingDatesRange = null
                    };
                    break;
            }
        }
        private async Task ExecuteSaveCommand()
        {
            // The callback is copied and cleared before it is invoked, so a second save finds null
            // and completes with Task.CompletedTask. The caller is notified at most once for each
            // dismiss action it supplies.
            var function = DismissAction;
            DismissAction = null;
            // The tuple itself is never null. With no parameter objects it becomes (false, null,
            // null).
            await (function?.Invoke((SetLocationParameters?.IsCurrentLocation??false, 
                                        SetLocationParameters?.LocationSearchCriteria?.GpsArea, 
                                        SetDatesParameters?.BookingDatesRange)) ?? Task.CompletedTask);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // The callback is read under the pop-up service's dismiss key; if it is absent,
            // DismissAction keeps its current value.
            if (parameters.TryGetValue<Func<(bool IsCurrentLocation, GpsArea GpsArea, SelectionRange BookingDatesRange)?, Task>>
                    (_popUpService.DismissActionKey, out var dismissAction))
            {
                DismissAction = dismissAction;
            }
            var highSeasonsResponse = await _lookups.GetHighSeasons();
            HighSeasons = highSeasonsResponse.Data;
        }
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // State is rebuilt only on a new navigation. Other navigation modes keep the user's
            // current selections.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                var setLocationParameters = new SetLocationParameters();
                if (parameters.TryGetValue("IsCurrentLocation", out bool isCurrentLocation))
                {
                    setLocationParameters.IsCurrentLocation = isCurrentLocation;
                }

                if (parameters.TryGetValue("LocationSearchCriteria", out LocationSearchCriteria criteria))
                {
                    setLocationParameters.LocationSearchCriteria = criteria;
                    if (setLocationParameters.LocationSearchCriteria != null)
                    {
                        // Copies the page-level flag onto the criteria so both objects agree.
                        setLocationParameters.LocationSearchCriteria.IsCurrentLocation = setLocationParameters.IsCurrentLocation;
                    }
                }

                // Lets the location region finish the search by running the same save path as the
                // Save button.
                setLocationParameters.DoneAction = async () =>
                {
                    await SaveCommand.Execute();
                };
                SetLocationParameters = setLocationParameters;
                // Built with whatever HighSeasons holds at this point, and given the incoming date
                // range when the caller supplied one.
                var setDatesParameters = new SetDatesParameters(HighSeasons);
                if (parameters.TryGetValue("BookingDatesRange", out SelectionRange bookingDatesRange))
                {
                    setDatesParameters.BookingDatesRange = bookingDatesRange;
                }
                SetDatesParameters = setDatesParameters;
            }
        }

        public Func<(bool IsCurrentLocation, GpsArea GpsArea, SelectionRange BookingDatesRange)?, Task> DismissAction { get; set; }
    }
}
