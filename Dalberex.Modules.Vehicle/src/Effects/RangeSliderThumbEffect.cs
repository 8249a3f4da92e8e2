using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Effects
{
    public sealed class RangeSliderThumbEffect : RoutingEffect
    {
        /// <summary>
        /// The effect id is "Dalberex.RangeSliderThumbEffect" and must match the platform effect's
        /// registered group and name.
        /// </summary>
        public RangeSliderThumbEffect() : base($"Dalberex.{nameof(RangeSliderThumbEffect)}")
        {
        }
    }
}
