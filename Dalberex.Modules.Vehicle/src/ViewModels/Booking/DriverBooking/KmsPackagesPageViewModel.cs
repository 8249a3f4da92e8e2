/*
 * Lets a driver pick a kilometre package for a vehicle and date range, then returns the choice to
 * the previous page. Initialize fills in the vehicle code, the dates and any preselected package
 * from navigation parameters. Whenever those three inputs change and all of them are set, the
 * packages are fetched and wrapped as selectable choices in KmPackages. A second subscription
 * keeps each choice's IsSelected in step with SelectedPackageId, so selecting a package only
 * changes the id. The add command goes back, carrying the selected package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Enums = Core.FE.XAM.Enums;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    public sealed class KmsPackagesPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// This is the initial value of KmPackages before the first fetch, so bindings see an empty
        /// list rather than null.
        /// </summary>
        private readonly List<SelectableChoice<KmPackage>> _kmPackages;

        [Reactive]
        public string VehicleCode { get; set; }

        [Reactive]
        public DateTime? DateFrom { get; set; }

        [Reactive]
        public DateTime? DateTo { get; set; }

        [Reactive]
        public int? SelectedPackageId { get; set; }

        [ObservableAsProperty]
        public List<SelectableChoice<KmPackage>> KmPackages { get; }
        
        public ReactiveCommand<SelectableChoice<KmPackage>, Unit> SelectKmPackageCommand { get; }
        public ReactiveCommand<Unit, Unit> AddPackageToRequestCommand { get; }

        public KmsPackagesPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            _kmPackages = new List<SelectableChoice<KmPackage>>();
            
            // This runs on every change to any of the three inputs. Until all three are set, it
            // yields an empty list, which clears any packages shown earlier.
            this.WhenAnyValue(vm => vm.VehicleCode, vm => vm.DateFrom, vm => vm.DateTo)
                .SelectMany(async changed =>
                {
                    if (changed.Item1 != null && changed.Item2.HasValue && changed.Item3.HasValue)
                    {
                        var result = await vehicleService.GetKmPackages(
                            changed.Item1, 
                            new DateTimeHandler(changed.Item2.Value, Core.FE.XAM.Enums.DateFormat.DateOnly).Value,
                            new DateTimeHandler(changed.Item3.Value, Core.FE.XAM.Enums.DateFormat.DateOnly).Value);
                        return result.Data
                            .Select(kmPackage => new SelectableChoice<KmPackage>{Data = kmPackage})
                            .ToList();
                    }
                    return new List<SelectableChoice<KmPackage>>();
                })
                .ToPropertyEx(this, vm => vm.KmPackages, _kmPackages)
                .DisposeWith(Disposal);
            
            // This re-runs both when a new list arrives and when the id changes. That way, a
            // package id set in Initialize before the fetch completes is still applied once the
            // packages load.
            this.WhenAnyValue(vm => vm.KmPackages, vm => vm.SelectedPackageId)
                .Subscribe(changed =>
                {
                    if (changed.Item1 == null || !changed.Item1.Any())
                    {
                        return;
                    }
                    
                    foreach (var choice in changed.Item1)
                    {
                        // A null id leaves every choice unselected.
                        choice.IsSelected = choice.Data.PackageId == changed.Item2;
                    }
                })
                .DisposeWith(Disposal);


            SelectKmPackageCommand = ReactiveCommand.Create<SelectableChoice<KmPackage>>(ExecuteSelectKmPackageCommand);
            SelectKmPackageCommand
                .ThrownExceptions
                .Subscribe(Exceptions);
            
            AddPackageToRequestCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteAddPackageToRequestCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Their IsExecuting streams feed NoCommandsIsExecuting, which gates
            // AddPackageToRequestCommand and drives IsBusy.
            RegisterNonParallelCommands(
                SelectKmPackageCommand.IsExecuting,
                AddPackageToRequestCommand.IsExecuting);
        }

        private async Task ExecuteAddPackageToRequestCommand()
        {
            // FirstOrDefault passes null under "SelectedPackage" when nothing is selected or the
            // list is null.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { "SelectedPackage", KmPackages?.Where(x => x.IsSelected).Select(choice => choice.Data).FirstOrDefault() }
            });
        }

        private void ExecuteSelectKmPackageCommand(SelectableChoice<KmPackage> newSelected)
        {
            // Tapping the package that is already selected clears the selection. For example, with
            // SelectedPackageId 3, tapping package 3 gives null and tapping package 5 gives 5. A
            // null argument also clears the selection.
            SelectedPackageId = newSelected is not null && newSelected.Data.PackageId != SelectedPackageId
                ? newSelected.Data.PackageId
                : null;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(nameof(VehicleCode), out string vehicleCode))
            {
                VehicleCode = vehicleCode;
            }

            // The dates arrive under "BookFrom" and "BookTo", not under the property names.
            if (parameters.TryGetValue("BookFrom", out DateTime? dateFrom))
            {
                DateFrom = dateFrom;
            }
            
            if (parameters.TryGetValue("BookTo", out DateTime? dateTo))
            {
                DateTo = dateTo;
            }

            if (parameters.TryGetValue("SelectedPackage", out KmPackage package))
            {
                // A null package in the parameters clears any selection.
                SelectedPackageId = package?.PackageId;
            }
        }
    }
}
