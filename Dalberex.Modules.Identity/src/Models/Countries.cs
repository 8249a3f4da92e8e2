/*
 * Country data for pickers: single entries, full and common lists, and groups headed by a letter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalberex.Modules.Identity.Models
{
    public class UserCountry
    {
        public string Name { get; set; }

        public string CountryCode { get; set; }

        public string DialCode { get; set; }

        public string Flag { get; set; }

        /// <summary>
        /// An alias of Flag: both names share one value, so JSON carrying either key fills Flag.
        /// </summary>
        public string FlagURL
        {
            get => Flag;
            set => Flag = value;
        }
    }

    public class Countries
    {
        public List<UserCountry> AllCountries { get; set; } = new List<UserCountry>();

        public List<UserCountry> CommonCountries { get; set; } = new List<UserCountry>();
    }

    /// <summary>
    /// An observable collection that also carries the header letter of its group.
    /// </summary>
    public class GroupedCountries : ObservableCollection<UserCountry>
    {
        public string FirstLetter { get; set; }
    }
}
