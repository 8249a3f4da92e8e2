/*
 * Hosts the date-range step of a booking. When the page is pushed fresh with a "BookingDatesRange"
 * parameter, it loads high seasons from ILookups and wraps them, together with the incoming range,
 * in a SetDatesParameters object. It then loads "Vehicle_SetDatesRegion" into the page's
 * "CalendarPageMainContentRegion" region, passing that object as "InputParameters". SaveCommand
 * returns whatever BookingDatesRange that object holds at save time, and ResetTripDatesCommand
 * empties the range and reloads the region with the same object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Xamarin.CommunityToolkit.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Regions;
using Dalberex.Common.Enums;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Syncfusion.SfCalendar.XForms;
using Dalberex.Common.Models;

namespace Dalberex.Modules.Vehicle.ViewModels.Calendar
{
    using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;
    public sealed class CalendarPageViewModel : PageViewModel
    {
        private readonly ILookups _lookups;
        private readonly IRegionManager _regionManager;
        private FormMode _formMode;
        private List<HighSeason> _highSeasons;
        private Syncfusion.SfCalendar.XForms.SelectionRange _tripDates;

        public FormMode FormMode
        {
            get => _formMode;
            set => SetProperty(ref _formMode, value);
        }


        public SelectionRange TripDates
        {
            get => _tripDates;
            set => SetProperty(ref _tripDates, value);
        }

        /// <summary>
        /// Stays null until OnNavigation builds it, which is why ResetTripDatesCommand checks for
        /// null before writing to it.
        /// </summary>
        public SetDatesParameters SetDatesParameters { get; set; }

        [DisallowNull]

        private ICommand _resetTripDatesCommand;

        /// <summary>
        /// Clears the chosen range and copies that null into SetDatesParameters so the region
        /// reopens empty. It then reloads the set-dates region with the same parameters and
        /// IsCancellable true, just as OnNavigation first loaded it; the navigation callback
        /// ignores its result.
        /// </summary>
        public ICommand ResetTripDatesCommand => _resetTripDatesCommand ??= new DelegateCommand(() =>
        {
            TripDates = null;
            if (SetDatesParameters != null)
                SetDatesParameters.BookingDatesRange = TripDates;
            _regionManager.RequestNavigate("CalendarPageMainContentRegion", "Vehicle_SetDatesRegion", _ => { }, new NavigationParameters
            {
               { "InputParameters",SetDatesParameters },
               {"IsCancellable",true }
            });
        });
        [DisallowNull]
        private ICommand _saveCommand;

        /// <summary>
        /// Pops this page and hands back the current BookingDatesRange under "BookingDatesRange",
        /// which may be null after a reset. Failures go to ExceptionsHandler along with the
        /// navigation and dialog services.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ??= new AsyncCommand(async () =>
        {
            await NavigationService.GoBackAsync(new NavigationParameters()
            {
                { "BookingDatesRange", SetDatesParameters.BookingDatesRange }
            });
        },
        exceptionHandler:ex => ExceptionsHandler.Handle(ex,NavigationService,PageDialogService));

        public CalendarPageViewModel(ILookups lookups, INavigationService navigationService, IPageDialogService pageDialogService, IRegionManager regionManager)
            : base(navigationService, pageDialogService)
        {
            _lookups = lookups;
            _regionManager = regionManager;
        }



        /// <summary>
        /// Does its work only for NavigationMode.New, so returning to this page does not refetch
        /// high seasons or rebuild the region. Without a "BookingDatesRange" value of type
        /// SelectionRange nothing happens and the region is not loaded.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {

            if (mode == NavigationMode.New)
            {

                FormMode = FormMode.New;
                if (parameters.TryGetValue("BookingDatesRange", out SelectionRange tripDates))
                {
                    ShowLoading();

                    var highSeasonsResponse = await _lookups.GetHighSeasons();
                    // A success code of 0 means success; on failure or an empty list, the
                    // region gets the booking range without high seasons.
                    if (highSeasonsResponse is not null && highSeasonsResponse.SuccessCode == 0)
                    {
                        var response = highSeasonsResponse.Data;
                        if (response is not null && response.Count > 0)
                        {
                            // Example: a successful response with two high seasons yields a
                            // SetDatesParameters holding those two seasons plus the incoming
                            // range.
                            SetDatesParameters = new SetDatesParameters(highSeasonsResponse.Data)
                            {
                                BookingDatesRange = tripDates
                            };
              
                        }
                       
                    }

                    // ??= keeps the object built in the success branch and otherwise builds one
                    // with null seasons, so the region always receives a parameters object.
                    SetDatesParameters ??= new SetDatesParameters(null) { BookingDatesRange = tripDates };
                    // Loading is hidden before the region request, so the spinner covers only the
                    // high-season lookup.
                    HideLoading();

                    _regionManager.RequestNavigate("CalendarPageMainContentRegion", "Vehicle_SetDatesRegion", _ => { }, new NavigationParameters
                    {
                        { "InputParameters",SetDatesParameters },
                        {"IsCancellable",true }
                    });
                }
            }
        }
    }
}
