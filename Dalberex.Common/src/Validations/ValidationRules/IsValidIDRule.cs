/*
 * Accepts only 14-digit strings laid out by the named groups; non-string values fail because the
 * as cast yields null.
 */
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using System;
using System.Text.RegularExpressions;

namespace Dalberex.Common.Validations.ValidationRules
{
    public sealed class IsValidIDRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
    
        public bool Check(T value)
        {
            if (string.IsNullOrWhiteSpace(value as string))
                return false;

            string nationalId = value.ToString();
            // Example: 30105150123456 reads 3, 01, 05, 15, 01, 2345, 6 and matches; the check
            // digit may be any digit, and matching past 250 ms throws RegexMatchTimeoutException.
            return Regex.IsMatch(nationalId,
            @"^(?<Decade>1|2|3)(?<Year>[0-9]{2})(?<Month>0[1-9]|1[012])(?<Day>[0-3][0-9])(?<Province>01|02|03|04|11|12|13|14|15|16|17|18|19|21|22|23|24|25|26|27|28|29|31|32|33|34|35|88)(?<RecordNumber>\d\d\d\d)(?<CheckDigit>\d)$",
            RegexOptions.IgnoreCase,
            TimeSpan.FromMilliseconds(250));
        }
    }
}
