/*
 * Disposing clears the binding context, and Destroy simply runs Dispose.
 */
namespace Dalberex.Modules.Vehicle.Views.Regions
{
    public sealed partial class SetDatesRegion
    {
        public void Destroy() => Dispose();

        public void Dispose() => BindingContext = null;
    }
}
