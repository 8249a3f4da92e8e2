/*
 * Two small binding types for a vehicle list. VehiclesGroup is a titled group of vehicles,
 * optionally highlighted, seeded from the given sequence. FilterHeader holds a filter label, its
 * tap command and whether a reset option shows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public sealed class VehiclesGroup : ObservableCollection<Models.MyVehicle.MyVehicle>
    {
        public string Heading { get; }

        public bool IsHighlighted { get; }

        public VehiclesGroup(string heading, bool isHighlighted, IEnumerable<Models.MyVehicle.MyVehicle> vehicles) : base(vehicles)
        {
            Heading = heading;
            IsHighlighted = isHighlighted;
        }
    }

    public sealed class FilterHeader
    {
        public string Text { get; set; }

        public ICommand Tapped { get; set; }

        public bool ResetIsVisible { get; set; }
    }
}
