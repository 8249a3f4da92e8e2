namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class OwnerProfilePage
    {
    }
}
