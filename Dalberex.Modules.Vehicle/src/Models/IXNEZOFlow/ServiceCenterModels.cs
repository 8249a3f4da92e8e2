/*
 * Service center models for picking a center and a branch. Centers and branches derive from
 * ReactiveObject, but only IsSelected is [Reactive], so change notifications are raised for
 * selection and not when other properties are reassigned. LocationGroup is an observable
 * collection of branches that carries a name, for grouped lists. The owner and driver contact
 * classes add no members to ServiceCenterContact.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.IXNEZOFlow
{
    public sealed class ServiceCenters : ReactiveObject
    {
        public string ServiceCenterCode { get; set; }

        public string Name { get; set; }

        public Image Image { get; set; }

        public ServiceCenterType Type { get; set; }

        public bool DirectBilling { get; set; }

        public List<ServiceCenterBranches> ServiceCenterBranches { get; set; }

        [Reactive]
        public bool IsSelected { get; set; }
    }

    public sealed class ServiceCenterBranches : ReactiveObject
    {
        public string BranchCode { get; set; }

        public string Name { get; set; }

        public Common.Models.Address.Address Address { get; set; }

        public List<ServiceCenterContact> Contacts { get; set; }

        [Reactive]
        public bool IsSelected { get; set; }
    }

    public class ServiceCenterContact
    {
        public string Name { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsMain { get; set; }
    }

    public sealed class OwnerServiceCenterContacts : ServiceCenterContact
    {
    }

    public sealed class DriverServiceCenterContacts : ServiceCenterContact
    {
    }

    public sealed class LocationGroup : ObservableCollection<ServiceCenterBranches>
    {
        public string Name { get; }

        /// <summary>
        /// The branches are copied into the collection at construction, so later changes to the
        /// source sequence are not reflected in the group.
        /// </summary>
        public LocationGroup(string name, IEnumerable<ServiceCenterBranches> branches) : base(branches)
        {
            Name = name;
        }
    }
}
