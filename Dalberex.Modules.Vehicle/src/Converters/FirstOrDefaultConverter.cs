/*
 * Reduces a bound sequence of ServiceCenterContact to one phone number string. It takes the main
 * contact's number if it is not blank, else the first contact's number, else null. Converting back
 * is not supported.
 */
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Converters
{
    public sealed class FirstOrDefaultConverter : IValueConverter
    {
        [return: MaybeNull]
        public object Convert([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter, [AllowNull] CultureInfo culture)
        {
            IEnumerable<ServiceCenterContact> contacts = value as IEnumerable<ServiceCenterContact>;

            string number = null;
            if (contacts != null)
            {
                // Reuses the input when it already is an array, so the sequence is enumerated only
                // once for the two lookups below.
                ServiceCenterContact[] contactsAsArray = contacts as ServiceCenterContact[] ?? contacts.ToArray();
                ServiceCenterContact mainContact = contactsAsArray.FirstOrDefault(scc => scc.IsMain);

                number = mainContact?.PhoneNumber;
                // With no main contact, or one whose number is blank, this falls back to the first
                // element of the array. That element's number is returned even if it is also
                // blank.
                if (string.IsNullOrWhiteSpace(number))
                {
                    ServiceCenterContact randomContact = contactsAsArray.FirstOrDefault();

                    number = randomContact?.PhoneNumber;
                }
            }

            return number;
        }

        [DoesNotReturn]
        public object ConvertBack([AllowNull] object value, [DisallowNull] Type targetType, [AllowNull] object parameter, [AllowNull] CultureInfo culture)
         => throw new NotImplementedException();
    }
}
