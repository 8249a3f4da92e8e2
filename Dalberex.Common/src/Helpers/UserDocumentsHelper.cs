/*
 * Reads a date of birth from a 14-digit national id number. The first digit picks the century (2
 * for the 1900s, 3 for the 2000s). Digits 2–3, 4–5 and 6–7 give the year, month and day.
 */
using System;
using System.Globalization;

namespace Dalberex.Common.Helpers
{
    public static class UserDocumentsHelper
    {
        public static (int year, int month, int day) GetDateOfBirthFromNationalIdNumber(string nationalIdNumber)
        {
            // NumberStyles.None accepts plain digits only, so a sign, spaces or separators lead to
            // ArgumentException.
            if (nationalIdNumber == null || nationalIdNumber.Length != 14 || !long.TryParse(nationalIdNumber, NumberStyles.None, CultureInfo.InvariantCulture, out _))
            {
                throw new ArgumentException(nameof(nationalIdNumber));
            }

            var century = nationalIdNumber[0] switch
            {
                '2' => 1900,
                '3' => 2000,
                _ => throw new ArgumentException(nameof(nationalIdNumber))
            };

            // Example: "30102030000000" gives (2001, 2, 3). Month and day are not range-checked,
            // so "00" or "99" pass through.
            var year = century + int.Parse(nationalIdNumber.Substring(1, 2), CultureInfo.InvariantCulture);
            var month = int.Parse(nationalIdNumber.Substring(3, 2), CultureInfo.InvariantCulture);
            var day = int.Parse(nationalIdNumber.Substring(5, 2), CultureInfo.InvariantCulture);

            return (year, month, day);
        }
    }
}
