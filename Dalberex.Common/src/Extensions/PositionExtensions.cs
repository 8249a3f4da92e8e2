using Xamarin.Forms.Maps;

namespace Dalberex.Common.Extensions
{
    public static class PositionExtensions
    {
        /// <summary>
        /// Whether GPS values are valid
        /// </summary>
        public static bool IsValid(this Position position)
        {
            // A coordinate of exactly zero on either axis counts as invalid, for example (0,
            // 12.5).
            return position.Latitude != 0.0 && position.Longitude != 0.0;
        }
    }
}
