/*
 * Runs a popup in which the user picks how the vehicle list is sorted and hands that choice back
 * to whoever opened it. Initialize builds a fixed list of six options, sets SelectedSortBy from
 * the "SortBy" parameter (Nearest if it is absent), and keeps the caller's callback found under
 * the popup service's dismiss key. Tapping an option runs ChangeSelectedSortByCommand, which turns
 * the option's Id back into a VehicleSortBy. Apply passes the current selection to the stored
 * callback at most once. Any exception raised by Apply goes to the injected exception handler.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;


namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups
{
    public sealed class PickVehicleSortPopupViewModel : ReactivePageViewModel, IResultPageViewModel<VehicleSortBy?>
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;

        public PickVehicleSortPopupViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _popUpService = popUpService;
            // The command returns Unit, so the value it produces carries no information and only
            // the side effect on SelectedSortBy matters.
            ChangeSelectedSortByCommand = ReactiveCommand.Create<CheckedModel, Unit>(ExecuteChangeSelectedSortByCommand);
            // Apply can run only while no other command is executing, and its failures are pushed
            // into Exceptions instead of being thrown.
            ApplyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteApplyCommand, NoCommandsIsExecuting, Exceptions);
            // The subscription is disposed together with the view model through Disposal.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
        }

        [Reactive]
        public VehicleSortBy? SelectedSortBy { get; set; }

        [Reactive]
        public List<CheckedModel> SortByOptions { get; set; }

        public ReactiveCommand<CheckedModel, Unit> ChangeSelectedSortByCommand { get; }

        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        private Unit ExecuteChangeSelectedSortByCommand(CheckedModel selectedSortByOption)
        {
            // The cast depends on each option's Id having been built from a VehicleSortBy value in
            // Initialize; for example, the option created with Id = (int)VehicleSortBy.Featured
            // maps back to Featured.
            SelectedSortBy = (VehicleSortBy)selectedSortByOption.Id;
            return Unit.Default;
        }


        private async Task ExecuteApplyCommand()
        {
            // The callback is copied and the property is cleared before awaiting it, so a second
            // Apply tap finds null and finishes with a completed task instead of invoking the
            // caller again.
            Func<VehicleSortBy?, Task> dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(SelectedSortBy) ?? Task.CompletedTask);
        }

        private void OnSelectedSortByChanged(VehicleSortBy? selectedSortBy)
        {
            if (SortByOptions == null)
                return;

            foreach (var sortByOption in SortByOptions)
            {
                if (selectedSortBy.HasValue && sortByOption.Id == (int)selectedSortBy.Value)
                {
                    if (!sortByOption.IsSelected)
                        sortByOption.IsSelected = true;
                }
                else
                {
                    if (sortByOption.IsSelected)
                        sortByOption.IsSelected = false;
                }
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // The option list is rebuilt on every Initialize. In this list Nearest starts with
            // IsSelected set, and each option supplies resource text and icon names for both
            // states.
            SortByOptions = new()
            {
                new CheckedModel
                {
                    Id = (int)VehicleSortBy.Nearest,
                    IsSelected = true,
                    Name = AppResource.Nearest,
                    SelectedIcon = "selected_nearby",
                    UnSelectedIcon = "unselected_nearby"
                },

                new CheckedModel
                {
                    Id = (int)VehicleSortBy.Featured,
                    IsSelected = false,
                    Name = AppResource.featured,
                    SelectedIcon = "selected_featured",
                    UnSelectedIcon = "unselected_featured"
                },

                new CheckedModel
                {
                    Id = (int)VehicleSortBy.RecentlyAdded,
                    IsSelected = false,
                    Name = AppResource.mostRecent,
                    SelectedIcon = "selectedLatest",
                    UnSelectedIcon = "unselectedLatest"
                },

                new CheckedModel
                {
                    Id = (int)VehicleSortBy.PricesLowToHigh,
                    IsSelected = false,
                    Name = AppResource.pricesLowToHigh,
                    SelectedIcon = "selectedLowToHighPrices",
                    UnSelectedIcon = "unselectedLowToHighPrices"
                },

                new CheckedModel
                {
                    Id = (int)VehicleSortBy.PricesHighToLow,
                    IsSelected = false,
                    Name = AppResource.pricesHighToLow,
                    SelectedIcon = "selectedHighToLowPrices",
                    UnSelectedIcon = "unselectedHighToLowPrices"
                },

                new CheckedModel()
                {
                    Id = (int)VehicleSortBy.MostViewed,
                    IsSelected = false,
                    Name = AppResource.mostViewed,
                    SelectedIcon = "selected_most_viewed",
                    UnSelectedIcon = "unselected_most_viewed"
                }
            };

            // The typed lookup succeeds only if the "SortBy" entry holds a VehicleSortBy;
            // otherwise the selection falls back to Nearest.
            if (parameters.TryGetValue("SortBy", out VehicleSortBy selectedSortBy))
                SelectedSortBy = selectedSortBy;
            else
                SelectedSortBy = VehicleSortBy.Nearest;


            // If the caller passed no callback under this key, DismissAction keeps its current
            // value, and with null Apply does nothing.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<VehicleSortBy?, Task> dismissAction))
                DismissAction = dismissAction;
        }
        /// <summary>
        /// This callback receives the chosen sort (nullable) and is set to null on its first use by
        /// Apply.
        /// </summary>
        public Func<VehicleSortBy?, Task> DismissAction { get; set; }
    }
}
