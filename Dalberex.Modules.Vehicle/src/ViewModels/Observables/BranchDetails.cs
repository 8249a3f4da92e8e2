/*
 * Two grouped lists of ServiceCenterBranches, each with a Heading; Details and CityName return the
 * collection itself, so a grouped list binds both the header and its items from one object.
 */
using System.Collections.ObjectModel;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
	public class BranchDetails : ObservableCollection<ServiceCenterBranches>
    {
		#region Public Properties

		public string Heading { get; set; }

		public ObservableCollection<ServiceCenterBranches> Details => this;

		#endregion
	}


	public class BranchOfCity : ObservableCollection<ServiceCenterBranches>
	{
		#region Public Properties

		public string Heading { get; set; }

		public ObservableCollection<ServiceCenterBranches> CityName => this;

		#endregion
	}
}
