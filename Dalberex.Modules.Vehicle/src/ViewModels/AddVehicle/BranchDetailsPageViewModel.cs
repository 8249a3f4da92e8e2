/*
 * Reads a service-center record from the shared StateManager singleton on navigation and turns its
 * branches into city groups for a grouped list. OnNavigation is the only place data arrives. If
 * the "ServiceCenters" state item is missing or of another type, the page keeps whatever it showed
 * before. Each group is a BranchOfCity headed by a city name and holding that city's branches, and
 * the first group becomes SelectedNumber.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class BranchDetailsPageViewModel : PageViewModel
    {
        private ServiceCenters _serviceCenters;
        private string _type;
        private BranchOfCity _selectedNumber;

        public BranchDetailsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public ServiceCenters ServiceCenters
        {
            get => _serviceCenters;
            set => SetProperty(ref _serviceCenters, value);
        }

        public string Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public ObservableCollection<BranchOfCity> CityOfBranch { get; } = new ObservableCollection<BranchOfCity>();

        public BranchOfCity SelectedNumber
        {
            get => _selectedNumber;
            set => SetProperty(ref _selectedNumber, value);
        }

        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            var stateManager = Singleton<StateManager>.Instance;
            // The pattern match also rejects an item of another type, so an unexpected state value
            // is treated like a missing one.
            if (!(stateManager.GetItem("ServiceCenters") is ServiceCenters serviceCenters))
            {
                return Task.CompletedTask;
            }

            // A separate "ServiceCenterBranches" state item wins over the record's own branch
            // list. When both are null an empty list is used, which leaves no groups.
            var branches = stateManager.GetItem("ServiceCenterBranches") as IEnumerable<ServiceCenterBranches> ?? serviceCenters.ServiceCenterBranches ?? new List<ServiceCenterBranches>();

            ServiceCenters = serviceCenters;
            Type = serviceCenters.Type.ToString();
            // Cleared before regrouping so that a repeated navigation does not append duplicate
            // groups.
            CityOfBranch.Clear();
            // Branches with no address or no city name fall into one group keyed by null. GroupBy
            // keeps groups in order of first appearance, so cities A, B, A yield group A with two
            // branches, then B.
            foreach (var city in branches.GroupBy(branch => branch.Address?.CityName))
            {
                var group = new BranchOfCity { Heading = city.Key };
                foreach (var branch in city)
                {
                    group.Add(branch);
                }

                CityOfBranch.Add(group);
            }

            // This is null when there are no branches.
            SelectedNumber = CityOfBranch.FirstOrDefault();
            return Task.CompletedTask;
        }
    }
}
