/*
 * Turns a completed-trip count into a tier category. It asks TierSpotter for the owner tier that
 * count reaches and returns that tier's TierCategory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Dalberex.Common.Enums;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models;
using Xamarin.Forms;

namespace Dalberex.Common.Converters
{
    public sealed class FromTripsToTierCategory : IValueConverter
    {
        [return: NotNull]
        public object Convert([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter,
            [AllowNull] CultureInfo culture)
        {
            // Anything that is not a boxed int, null included, gives the empty tier's category
            // instead of throwing.
            if (value is not int completedTripsCount)
            {
                return OwnerTier.Empty.TierCategory;
            }

            // Only the first tuple element, the tier, is used; the rest of TierSpotter's result is
            // discarded.
            var tier = TierSpotter.FromCompletedTripsToTier(completedTripsCount).Item1;

            return tier.TierCategory;
        }

        /// <summary>
        /// Converting back always throws.
        /// </summary>
        [DoesNotReturn]
        public object ConvertBack([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter,
            [AllowNull] CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
