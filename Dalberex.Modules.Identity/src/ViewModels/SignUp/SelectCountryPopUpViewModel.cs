/*
 * Builds a searchable country list grouped by first letter for a pop-up, and hands the chosen
 * country back to whoever opened it. InitializeAsync takes an optional dismiss callback from the
 * navigation parameters and loads the countries from the country service. The constructor's
 * pipeline rebuilds Countries whenever AllCountries or SearchQuery changes. Choosing a country
 * passes it to the callback once, and the call-us command dials a configured phone number. Both
 * commands are registered with RegisterNonParallelCommands and feed IsBusy.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Services;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    public sealed class SelectCountryPopUpViewModel : ReactivePageViewModel, IResultPageViewModel<UserCountry>
    {
        private readonly IPopUpService _popUpService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ICountryService _countryService;

        /// <summary>
        /// Stays null until InitializeAsync assigns it, and a null value makes the pipeline produce
        /// an empty list.
        /// </summary>
        [Reactive] public Countries? AllCountries { get; set; } = null;

        [Reactive] public string? SearchQuery { get; set; } = null;

        [ObservableAsProperty] public ObservableCollection<GroupedCountries> Countries { get; }

        /// <summary>
        /// Cleared the first time a country is chosen, so later choices are ignored.
        /// </summary>
        public Func<UserCountry, Task>? DismissAction { get; set; }

        public ReactiveCommand<Unit, Unit> CallUsCommand { get; set; }

        public ReactiveCommand<UserCountry, Unit> ChooseUserCountryCommand { get; set; }

        public SelectCountryPopUpViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IExceptionHandler exceptionHandler, IPopUpService popUpService,IConfigurationsManager configurationsManager,
            ICountryService countryService) :
            base(navigationService, cultureManager)
        {
            _popUpService = popUpService;
            _configurationsManager = configurationsManager;
            _countryService = countryService;
            // WhenAnyValue also emits the starting (null, null) pair, so an empty list appears
            // after the first 500 ms. Throttle waits for 500 ms without any change to either
            // property, so typing "fra" quickly rebuilds the list only once. Throttle emits on a
            // timer thread, which is why ObserveOn moves the result to the main thread before the
            // bound property is set.
            this.WhenAnyValue(vm => vm.AllCountries, vm => vm.SearchQuery)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .Select(changed =>
                {
                    var (countries, searchQuery) = changed;
                    return TransformToGroupedCountriesList(countries, searchQuery);
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Countries)
                .DisposeWith(Disposal);

            // Exceptions thrown by either command reach the injected handler, and this
            // subscription ends with Disposal.
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            // Bound as "call us", but it runs ExecuteGoToChooseCountryCommand, which dials the
            // phone number.
            CallUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseCountryCommand, NoCommandsIsExecuting, Exceptions);
            ChooseUserCountryCommand = ReactiveHelpers.CreateCommandFromTask<UserCountry>(ExecuteChooseUserCountryCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(CallUsCommand.IsExecuting, ChooseUserCountryCommand.IsExecuting);
        }

        /// <summary>
        /// Returns a new collection each time. When both country lists are empty it returns no
        /// groups at all, not even an empty common group. Otherwise the common group always comes
        /// first, even when the filter leaves it empty, followed by one group per initial letter.
        /// </summary>
        private static ObservableCollection<GroupedCountries> TransformToGroupedCountriesList(Countries? allCountries, string? searchQuery)
        {
            var collection = new ObservableCollection<GroupedCountries>();
            if (allCountries == null ||
                allCountries.CommonCountries.Count == 0 &&
                allCountries.AllCountries.Count == 0)
            {
                return collection;
            }
            Func<string, bool> filter;
            if (string.IsNullOrWhiteSpace(searchQuery))
            {
                filter = _ => true;
            }
            else
            {
                // The query can match anywhere in the name, ignoring case. For example, "an"
                // matches both "France" and "Japan".
                filter = name => name.Contains(searchQuery, StringComparison.CurrentCultureIgnoreCase);
            }
            var commonCountries = allCountries.CommonCountries.Where(userCountry => filter(userCountry.Name));
            var commonCountriesGroup = new GroupedCountries();
            foreach (var commonCountry in commonCountries)
            {
                commonCountriesGroup.Add(commonCountry);
            }
            commonCountriesGroup.FirstLetter = AppResource.CommonCountries;
            collection.Add(commonCountriesGroup);
            // Groups by the uppercased first character, so names must not be empty. For example,
            // Chad, Brazil and Canada become group B [Brazil] and group C [Canada, Chad]. Groups
            // are ordered by letter, and names are ordered within each group.
            var grouped = allCountries.AllCountries.Where(userCountry => filter(userCountry.Name))
                .GroupBy(userCountry => userCountry.Name[..1].ToUpper(),
                    (firstLetter, countries) =>
                        new
                        {
                            FirstLetter = firstLetter,
                            UserCountries = countries.OrderBy(x => x.Name)
                        }).OrderBy(x => x.FirstLetter);


            foreach (var countriesPair in grouped)
            {
                var group = new GroupedCountries();
                foreach (var userCountry in countriesPair.UserCountries)
                {
                    group.Add(userCountry);
                }

                group.FirstLetter = countriesPair.FirstLetter;
                collection.Add(group);
            }

            return collection;
        }
        private async Task ExecuteGoToChooseCountryCommand()
        {
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
            // Configurations are loaded first so that ContactUsPhoneNumber can be read to build
            // the tel: URI passed to Launcher.
            var phone = $"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phone));
        }

        private async Task ExecuteChooseUserCountryCommand(UserCountry chosenUserCountry)
        {
            // The callback is copied and the property cleared before awaiting, so a repeated tap
            // sees null and completes immediately.
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(chosenUserCountry) ?? Task.CompletedTask);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Without this parameter, choosing a country does nothing.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<UserCountry, Task>? dismissAction))
            {
                DismissAction = dismissAction;
            }

            // A null Data leaves AllCountries null, and the list stays empty.
            var allCountriesResult = await _countryService.GetAllCountries();
            var allCountries = allCountriesResult.Data;

            AllCountries = allCountries;
        }
    }
}
