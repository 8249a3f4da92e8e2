/*
 * Drives a page that lists the service centers available for a vehicle, split into dealers,
 * sub-dealers and workshops, each with a matching list of selection flags. On a new navigation,
 * OnNavigation works out the page mode from the navigation parameters or the shared StateManager,
 * then fills one of the two vehicle sources according to that mode. LoadData then fetches the
 * centers for the vehicle's make and manufacture year through AccidentService. In Edit and
 * Accident modes it also fetches the vehicle's assigned centers and preselects them. Index setters
 * turn a tapped row into the selected center, and the branch-detail commands pass that center to
 * the details page through StateManager keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using IXNEZOFlow = Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using MyVehicle = Dalberex.Modules.Vehicle.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
	public sealed class RepairLocationsPageViewModel : PageViewModel
	{
		#region Properties

		/// <summary>
		/// Internal rather than private, so other types in this assembly that hold this view model
		/// can call the service.
		/// </summary>
		internal readonly AccidentService AccidentService;

		private RepairLocationsPageMode _formMode;

		public RepairLocationsPageMode FormMode
		{
			get => _formMode;
			set => SetProperty(ref _formMode, value);
		}

		private MyVehicle.MyVehicle _vehicleDetails;

		public MyVehicle.MyVehicle VehicleDetails
		{
			get => _vehicleDetails;
			set => SetProperty(ref _vehicleDetails, value);
		}

		private BrowseVehicleDetails _browseVehicleDetails;

		public BrowseVehicleDetails BrowseVehicleDetails
		{
			get => _browseVehicleDetails;
			set => SetProperty(ref _browseVehicleDetails, value);
		}

		private string _vehicleCode;

		public string VehicleCode
		{
			get => _vehicleCode;
			set => SetProperty(ref _vehicleCode, value);
		}

		private string _selectedBranchesCount;

		public string SelectedBranchesCount
		{
			get => _selectedBranchesCount;
			set => SetProperty(ref _selectedBranchesCount, value);
		}

		/// <summary>
		/// A value of -1 means no row is chosen, and the setter returns the index to -1 after every
		/// use.
		/// </summary>
		private int _selectedDealerIndex = -1;

		public int SelectedDealerIndex
		{
			get => _selectedDealerIndex;
			// A non-negative index copies the matching Dealers item into SelectedDealer. The
			// backing field is then set back to -1 directly, with no notification. For example,
			// choosing index 2 sets SelectedDealer to Dealers[2], and the stored index reads -1
			// again, so choosing the same row later is still a change from the stored value.
			set => SetProperty(ref _selectedDealerIndex, value, () =>
			{
				if (_selectedDealerIndex > -1)
				{
					SelectedDealer = Dealers[SelectedDealerIndex];
				}

				_selectedDealerIndex = -1;
			});
		}

		private int _selectedSubDealerIndex = -1;

		public int SelectedSubDealerIndex
		{
			get => _selectedSubDealerIndex;
			// Same pattern as SelectedDealerIndex, reading from SubDealers into SelectedSubDealer.
			set => SetProperty(ref _selectedSubDealerIndex, value, () =>
			{
				if (_selectedSubDealerIndex > -1)
				{
					SelectedSubDealer = SubDealers[SelectedSubDealerIndex];
				}

				_selectedSubDealerIndex = -1;
			});
		}

		private int _selectedWorkshopIndex = -1;

		public int SelectedWorkshopIndex
		{
			get => _selectedWorkshopIndex;
			// Same pattern as SelectedDealerIndex, reading from Workshops into SelectedWorkShop.
			set => SetProperty(ref _selectedWorkshopIndex, value, () =>
			{
				if (_selectedWorkshopIndex > -1)
				{
					SelectedWorkShop = Workshops[SelectedWorkshopIndex];
				}

				_selectedWorkshopIndex = -1;
			});
		}


		private IXNEZOFlow.ServiceCenters _selectedDealer;

		public IXNEZOFlow.ServiceCenters SelectedDealer
		{
			get => _selectedDealer;
			set => SetProperty(ref _selectedDealer, value);
		}

		private IXNEZOFlow.ServiceCenters _selectedSubDealer;

		public IXNEZOFlow.ServiceCenters SelectedSubDealer
		{
			get => _selectedSubDealer;
			set => SetProperty(ref _selectedSubDealer, value);
		}

		private IXNEZOFlow.ServiceCenters _selectedWorkshop;

		public IXNEZOFlow.ServiceCenters SelectedWorkShop
		{
			get => _selectedWorkshop;
			set => SetProperty(ref _selectedWorkshop, value);
		}

		/// <summary>
		/// Holds one flag per entry in Dealers, in the same order, appended by LoadData;
		/// UpdateSelectedCountCommand counts the true entries.
		/// </summary>
		private ObservableCollection<bool> _selectedDealers = new ObservableCollection<bool>();

		public ObservableCollection<bool> SelectedDealers
		{
			get => _selectedDealers;
			set => SetProperty(ref _selectedDealers, value);
		}

		private ObservableCollection<bool> _selectedSubDealers = new ObservableCollection<bool>();

		public ObservableCollection<bool> SelectedSubDealers
		{
			get => _selectedSubDealers;
			set => SetProperty(ref _selectedSubDealers, value);
		}

		private ObservableCollection<bool> _selectedWorkshops = new ObservableCollection<bool>();

		public ObservableCollection<bool> SelectedWorkshops
		{
			get => _selectedWorkshops;
			set => SetProperty(ref _selectedWorkshops, value);
		}

		private ObservableCollection<IXNEZOFlow.ServiceCenters> _dealers;

		public ObservableCollection<IXNEZOFlow.ServiceCenters> Dealers
		{
			get => _dealers;
			set => SetProperty(ref _dealers, value);
		}

		private ObservableCollection<IXNEZOFlow.ServiceCenters> _subDealers;

		public ObservableCollection<IXNEZOFlow.ServiceCenters> SubDealers
		{
			get => _subDealers;
			set => SetProperty(ref _subDealers, value);
		}

		private ObservableCollection<IXNEZOFlow.ServiceCenters> _workshops;

		public ObservableCollection<IXNEZOFlow.ServiceCenters> Workshops
		{
			get => _workshops;
			set => SetProperty(ref _workshops, value);
		}

		/// <summary>
		/// Every center from the last successful fetch, before it is split by type.
		/// </summary>
		private ObservableCollection<IXNEZOFlow.ServiceCenters> _availableBranches;

		public ObservableCollection<IXNEZOFlow.ServiceCenters> AvailableBranches
		{
			get => _availableBranches;
			set => SetProperty(ref _availableBranches, value);
		}

		private IXNEZOFlow.ServiceCenterBranches _serviceCenterBranches;

		public IXNEZOFlow.ServiceCenterBranches ServiceCenterBranches
		{
			get => _serviceCenterBranches;
			set => SetProperty(ref _serviceCenterBranches, value);
		}

		#endregion
		

		/// <summary>
		/// Each read of a command property builds a new command instance.
		/// </summary>
		public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

		/// <summary>
		/// Stores the chosen dealer and the current ServiceCenterBranches under the keys
		/// ServiceCenters and ServiceCenterBranches. It does so before navigating to
		/// Vehicle_BranchDetails, so both entries are already in place when navigation starts.
		/// </summary>
		public DelegateCommand ViewDealerBranchDetailsCommand => new DelegateCommand(async () =>
		{
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenters", SelectedDealer);
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenterBranches", ServiceCenterBranches);
			await NavigationService.NavigateAsync("Vehicle_BranchDetails");
		});

		/// <summary>
		/// Uses the same keys as the dealer command, so it overwrites whatever center was stored
		/// there earlier.
		/// </summary>
		public DelegateCommand ViewSubDealerBranchDetailsCommand => new DelegateCommand(async () =>
		{
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenters", SelectedSubDealer);
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenterBranches", ServiceCenterBranches);
			await NavigationService.NavigateAsync("Vehicle_BranchDetails");
		});

		public DelegateCommand ViewWorkShopBranchDetailsCommand => new DelegateCommand(async () =>
		{
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenters", SelectedWorkShop);
			Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("ServiceCenterBranches", ServiceCenterBranches);
			await NavigationService.NavigateAsync("Vehicle_BranchDetails");
		});

		/// <summary>
		/// Sums the true flags across all three lists. For example, flags [true, false], [true] and
		/// [false, true] give 3, which is stored as the string "3".
		/// </summary>
		public DelegateCommand UpdateSelectedCountCommand => new DelegateCommand(() =>
		{
			var count = SelectedDealers.Count(isSelected => isSelected)
			            +
			            SelectedSubDealers.Count(isSelected => isSelected)
			            +
			            SelectedWorkshops.Count(isSelected => isSelected);
			SelectedBranchesCount = count.ToString();
		});

		/// <summary>
		/// The handler receives this view model itself, so it works on the live page state.
		/// </summary>
		public DelegateCommand UpdateVehicleBranchesCommand => new UpdateVehicleBranchesCommandHandler(this).Subscribe();

		public RepairLocationsPageViewModel(AccidentService accidentService, INavigationService navigationService, IPageDialogService pageDialogService) 
			: base(navigationService, pageDialogService)
		{
			AccidentService = accidentService;
		}

		private async Task LoadData()
		{
			string makeCode;
			int manufactureYear;

			// VehicleDetails wins when it has a Make. BrowseVehicleDetails is used only when it
			// does not. With neither, the method returns and the three lists stay unassigned.
			if (VehicleDetails?.Make is not null)
			{
				makeCode = VehicleDetails.Make.MakeCode;
				manufactureYear = VehicleDetails.ManufactureYear;
				VehicleCode = VehicleDetails.VehicleCode;
			}
			else if (BrowseVehicleDetails?.Make is not null)
			{
				makeCode = BrowseVehicleDetails.Make.MakeCode;
				manufactureYear = BrowseVehicleDetails.ManufactureYear;
				VehicleCode = BrowseVehicleDetails.VehicleCode;
			}
			else
			{
				return;
				
			}
			
			var allServceCenters = await AccidentService.GetServiceCenters(makeCode, manufactureYear);
			// The pattern `is not > 0` is true both when Data is null and when it is empty, so
			// either case stops loading here.
			if (allServceCenters.Data?.Count is not > 0)
			{
				return;
			}

			List<IXNEZOFlow.ServiceCenters> allDealers = new List<IXNEZOFlow.ServiceCenters>();
			List<IXNEZOFlow.ServiceCenters> allSubDealers = new List<IXNEZOFlow.ServiceCenters>();
			List<IXNEZOFlow.ServiceCenters> allWorkshops = new List<IXNEZOFlow.ServiceCenters>();
			AvailableBranches = new ObservableCollection<IXNEZOFlow.ServiceCenters>(allServceCenters.Data);
			
			List<IXNEZOFlow.ServiceCenters> vehicleAssignedBranchesResult = new List<IXNEZOFlow.ServiceCenters>();
			// Only Edit and Accident modes ask for the vehicle's current assignments. In New and
			// None modes the list stays empty, so no code matches.
			if (FormMode is RepairLocationsPageMode.Edit or RepairLocationsPageMode.Accident)
			{
				var vehicleAssignedBranches = await AccidentService.GetVehicleServiceCenters(VehicleCode);
				vehicleAssignedBranchesResult = vehicleAssignedBranches.Data;
			}

			var assignedServiceCenterCodes = vehicleAssignedBranchesResult.Select(a => a.ServiceCenterCode).ToList();

			
			// A center whose Type matches none of the three cases is not placed in any list,
			// although it stays in AvailableBranches.
			foreach (var serviceCenter in AvailableBranches)
			{
				switch (serviceCenter.Type)
				{
					case Enums.ServiceCenterType.Dealer:
						// In New mode each center starts unselected and its IsSelected is left as
						// fetched. Otherwise the flag is whether its code is among the assigned
						// codes, and it is written both to the center and to the matching flag
						// list, keeping the flag list aligned with allDealers.
						if (FormMode is RepairLocationsPageMode.New)
						{
							allDealers.Add(serviceCenter);
							SelectedDealers.Add(false);
						}
						else
						{
							var isSelected = assignedServiceCenterCodes.Contains(serviceCenter.ServiceCenterCode);
							serviceCenter.IsSelected = isSelected;
							allDealers.Add(serviceCenter);
							SelectedDealers.Add(isSelected);
							// This interim value is the current list length, not the number
							// selected; it is replaced once the loop ends.
							SelectedBranchesCount = SelectedDealers.Count.ToString();
						}

						break;
					case Enums.ServiceCenterType.SubDealer:
						if (FormMode is RepairLocationsPageMode.New)
						{
							allSubDealers.Add(serviceCenter);
							SelectedSubDealers.Add(false);
						}
						else
						{
							var isSelected = assignedServiceCenterCodes.Contains(serviceCenter.ServiceCenterCode);
							serviceCenter.IsSelected = isSelected;
							allSubDealers.Add(serviceCenter);
							SelectedSubDealers.Add(isSelected);
							SelectedBranchesCount = SelectedSubDealers.Count.ToString();
						}

						break;
					case Enums.ServiceCenterType.Workshop:
						if (FormMode is RepairLocationsPageMode.New)
						{
							allWorkshops.Add(serviceCenter);
							SelectedWorkshops.Add(false);
						}
						else
						{
							var isSelected = assignedServiceCenterCodes.Contains(serviceCenter.ServiceCenterCode);
							serviceCenter.IsSelected = isSelected;
							allWorkshops.Add(serviceCenter);
							SelectedWorkshops.Add(isSelected);
							SelectedBranchesCount = SelectedWorkshops.Count.ToString();
						}

						break;
				}
			}


			// Each bound list is replaced once after the loop rather than changed per item.
			Dealers = new ObservableCollection<IXNEZOFlow.ServiceCenters>(allDealers);
			SubDealers = new ObservableCollection<IXNEZOFlow.ServiceCenters>(allSubDealers);
			Workshops = new ObservableCollection<IXNEZOFlow.ServiceCenters>(allWorkshops);

			// Ends as the number of assigned codes, which is 0 in New and None modes.
			SelectedBranchesCount = assignedServiceCenterCodes.Count.ToString();
		}

		/// <summary>
		/// Takes the vehicle from the Vehicle navigation parameter, then from the StateManager key
		/// MyVehicle, then a new empty MyVehicle. The ??= also covers a parameter that is present
		/// but null, so this method never leaves VehicleDetails null.
		/// </summary>
		private void TrySetMyVehicle(IParameters parameters)
		{
			if (!parameters.TryGetValue("Vehicle", out MyVehicle.MyVehicle vehicle))
				vehicle = Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("MyVehicle") as MyVehicle.MyVehicle ?? new MyVehicle.MyVehicle();

			vehicle ??= new MyVehicle.MyVehicle();
			VehicleDetails = vehicle;
		}

		/// <summary>
		/// Same fallback chain as TrySetMyVehicle, using the StateManager key BrowseVehicleDetails.
		/// </summary>
		private void TrySetBrowseVehicle(IParameters parameters)
		{
			if (!parameters.TryGetValue("Vehicle", out BrowseVehicleDetails vehicle))
				vehicle = Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("BrowseVehicleDetails") as BrowseVehicleDetails ?? new BrowseVehicleDetails();

			vehicle ??= new BrowseVehicleDetails();
			BrowseVehicleDetails = vehicle;
		}

		private void TrySetFormMode(IParameters parameters)
		{
			// A mode passed as a parameter takes priority. Otherwise the stored RepairLocationMode
			// is mapped: FromEditMode gives Edit, FromListCarMode gives New and FromAccidentMode
			// gives Accident. Any other value, or a missing or differently typed entry, gives
			// None.
			if (!parameters.TryGetValue("RepairLocationsPageMode", out RepairLocationsPageMode repairLocationsPageMode))
			{
				repairLocationsPageMode = Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("RepairLocationMode") is RepairLocationMode
					repairLocationMode
					? repairLocationMode switch
					{
						RepairLocationMode.FromEditMode => RepairLocationsPageMode.Edit,
						RepairLocationMode.FromListCarMode => RepairLocationsPageMode.New,
						RepairLocationMode.FromAccidentMode => RepairLocationsPageMode.Accident,
						_ => RepairLocationsPageMode.None
					}
					: RepairLocationsPageMode.None;
			}

			FormMode = repairLocationsPageMode;
		}

		public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
		{
			// Returning to this page in any other navigation mode skips loading, so the existing
			// lists and flags are kept.
			if (navigationMode is not NavigationMode.New)
			{
				return;
			}

			ShowLoading();
			// The mode must be set first, because the switch below and LoadData both branch on it.
			TrySetFormMode(parameters);

			// New and Edit fill VehicleDetails, Accident fills BrowseVehicleDetails, and None
			// fills neither.
			switch (FormMode)
			{
				case RepairLocationsPageMode.New:
					TrySetMyVehicle(parameters);
					break;
				case RepairLocationsPageMode.Edit:
					TrySetMyVehicle(parameters);
					break;
				case RepairLocationsPageMode.Accident:
					TrySetBrowseVehicle(parameters);
					break;
				case RepairLocationsPageMode.None:
					break;
				default:
					// Reached only for a value outside the four named modes.
					throw new ArgumentOutOfRangeException();
			}

			// Resets the label to "0" before loading, so it reads zero if LoadData returns early.
			SelectedBranchesCount = 0.ToString();
			await LoadData();
			HideLoading();
		}
	}
}
