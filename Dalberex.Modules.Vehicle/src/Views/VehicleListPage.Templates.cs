/*
 * Supplies the vehicle list templates: a margined group header label bound to each group's Heading
 * property, and a ViewCell holding a new vehicle card for each item.
 */
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views
{
    public sealed partial class VehicleListPage
    {
        private static object LoadGroupHeaderTemplate()
        {
            var heading = new Label { Margin = new Thickness(15, 10) };
            heading.SetBinding(Label.TextProperty, "Heading");
            return new ViewCell { View = heading };
        }

        private static object LoadVehicleItemTemplate() => new ViewCell { View = new MyVehicleCard() };
    }
}
