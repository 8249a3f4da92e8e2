/*
 * Turns downloaded key/value settings into typed, memoized properties for four configuration
 * groups. A caller hands each group its list through SetSettingsList, which stores the list
 * reference in that group's SettingsList field. Most property getters then pass their key, their
 * own nullable cache field and that list to one of four static lookup helpers, which find the key,
 * parse the value and report whether the result may be cached. Reads made before a list arrives
 * return 0, false or an empty string without caching, so they recover once the list is set. A
 * value cached from one list is kept even after a newer list is handed over. Comma-separated
 * settings are split into arrays that are cached in their own fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core.FE.XAM.Models;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Settings;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Root of the server-supplied settings, one nested object per ConfigurationGroup. Each group
    /// reads its own SettingsList, so a key must be in the list handed to that group's
    /// SetSettingsList call to be found.
    /// </summary>
    public sealed class Configurations
    {
        /// <summary>
        /// Contains all Messaging config props and settings
        /// </summary>
        public MessagingConfigurations Messaging => _messagingConfigurations ??= new MessagingConfigurations();
        /// <summary>
        /// Null until Messaging is first read. The ??= in the property creates one instance and
        /// keeps it, so a SettingsList assigned through SetSettingsList stays on the same object
        /// that later reads use.
        /// </summary>
        private MessagingConfigurations? _messagingConfigurations;

        /// <summary>
        /// Contains all Payment config props and settings
        /// </summary>
        public PaymentConfigurations Payment => _paymentConfigurations ??= new PaymentConfigurations();
        /// <summary>
        /// Same lazy creation as the Messaging field. SetSettingsList reaches the group through the
        /// Payment property, so calling it also creates this instance if nothing has read Payment
        /// yet.
        /// </summary>
        private PaymentConfigurations? _paymentConfigurations;

        /// <summary>
        /// Contains all Identity config props and settings
        /// </summary>
        public IdentityConfigurations Identity => _identityConfigurations ??= new IdentityConfigurations();
        /// <summary>
        /// Created on first use of Identity. Reading Identity properties before SetSettingsList
        /// creates the instance with a null SettingsList, so those reads return defaults until the
        /// list is set on this same object.
        /// </summary>
        private IdentityConfigurations? _identityConfigurations;

        /// <summary>
        /// Contains all Vehicle config props and settings
        /// </summary>
        public VehicleConfigurations Vehicle => _vehicleConfigurations ??= new VehicleConfigurations();
        /// <summary>
        /// Nothing in this class replaces a group instance once it has been created, so the Vehicle
        /// group's cached values last as long as this Configurations object.
        /// </summary>
        private VehicleConfigurations? _vehicleConfigurations;

        #region Dynamic Configurations Provider

        /// <summary>
        /// Shared lookup rule for every integer property. A cached value wins and the list is not
        /// searched again. Otherwise the first setting whose key matches exactly is parsed. Returns
        /// true only when there is a value the caller may cache. On false, value is 0, so a missing
        /// key, an unparsable value and a configured "0" all read as 0 to the caller.
        /// </summary>
        private static bool GetValueAsInt(string key, int? currentValue, List<Setting>? settings, out int value)
        {
            // A cached value short-circuits the lookup. A later change to the list does not reach
            // a property that has already been read once.
            if (currentValue.HasValue)
            {
                // Returning true here makes the calling property store the same value again, which
                // leaves its cache unchanged.
                value = currentValue.Value;
                return true;
            }

            // A null or empty list (not yet downloaded) reports false, so nothing is cached and
            // the next read tries again.
            if (settings is not {Count: > 0})
            {
                // An out parameter must be assigned on every return path, so each failure branch
                // sets the type's default explicitly before returning false.
                value = 0;
                return false;
            }

            // The key match is ordinal and case-sensitive: "FuelRate" does not match "fuelrate".
            // With duplicate keys, the first one in list order wins.
            var setting = settings.FirstOrDefault(
                setting => setting.Key.Equals(key, StringComparison.Ordinal)
            );

            // FirstOrDefault gives null when no key matches, including when the list has entries
            // but none for this key.
            if (setting is null)
            {
                value = 0;
                return false;
            }

            // int.TryParse uses the current culture and accepts surrounding whitespace. A value
            // such as "12.5" or "3000000000" fails, leaving 0 uncached.
            if (!int.TryParse(setting.Value, out int parsedValue))
            {
                // Example: a value of "abc" or "" fails the parse, so the method returns false
                // with 0. The property then returns 0 and searches the list again on its next
                // read.
                value = 0;
                return false;
            }

            // Example: "15" parses to 15 and the method returns true, so the calling property
            // stores 15 and its later reads return it without searching the list.
            value = parsedValue;
            return true;
        }

        /// <summary>
        /// Same rules as GetValueAsInt, for fractional settings such as discounts and fees.
        /// </summary>
        private static bool GetValueAsDouble(string key, double? currentValue, List<Setting>? settings,
            out double value)
        {
            // As in GetValueAsInt, a cached value is returned at once and the list is not
            // consulted, even if it has changed since.
            if (currentValue.HasValue)
            {
                value = currentValue.Value;
                return true;
            }

            // A missing or empty list yields 0.0 without caching, so discount and fee properties
            // read as zero until a list with entries is set.
            if (settings is not {Count: > 0})
            {
                value = 0;
                return false;
            }

            // Ordinal, case-sensitive match on the key; with duplicate keys the first entry in
            // list order is used.
            var setting = settings.FirstOrDefault(
                setting => setting.Key.Equals(key, StringComparison.Ordinal)
            );

            // No entry for this key returns 0.0 with false, which the caller does not cache.
            if (setting is null)
            {
                value = 0;
                return false;
            }

            // Parsing follows the device's current culture, so the decimal and group separators
            // depend on the phone's regional settings. The same server text can give different
            // numbers on different devices.
            if (!double.TryParse(setting.Value, out double parsedValue))
            {
                // An empty or non-numeric value returns 0.0 without caching, so the next read
                // searches and parses again.
                value = 0;
                return false;
            }

            // Example: under en-US culture "0.15" gives 0.15. Under German culture the period is
            // the group separator, so the same text "0.15" parses as 15, and that 15 is what gets
            // cached.
            value = parsedValue;
            return true;
        }

        /// <summary>
        /// String lookup. Unlike the numeric helpers, the cache counts as empty when it holds only
        /// whitespace. A setting whose value is empty is therefore cached, yet looked up again on
        /// every read.
        /// </summary>
        private static bool GetValueAsString(string key, string? currentValue, List<Setting>? settings, out string value)
        {
            // Example: a cache holding "   " counts as unset, so the list is searched again. A
            // setting whose value is only whitespace is therefore stored but never used as a cache
            // hit.
            if (!string.IsNullOrWhiteSpace(currentValue))
            {
                value = currentValue;
                return true;
            }

            if (settings is not {Count: > 0})
            {
                // string.Empty rather than null is returned on this path, so a missing list gives
                // callers an empty string.
                value = string.Empty;
                return false;
            }

            // Same ordinal, case-sensitive, first-match rule as the numeric helpers.
            var setting = settings.FirstOrDefault(
                setting => setting.Key.Equals(key, StringComparison.Ordinal)
            );

            // A key absent from a non-empty list also returns string.Empty with false, so the
            // property does not cache anything and retries next read.
            if (setting is null)
            {
                value = string.Empty;
                return false;
            }

            // The value is returned untrimmed and unvalidated. A present key always reports
            // success, even with an empty value.
            value = setting.Value;
            // Returning true makes the caller store the raw value; for an empty or whitespace
            // value that stored text is still treated as unset by the check at the top.
            return true;
        }

        /// <summary>
        /// Boolean lookup. Besides the forms bool.TryParse accepts ("True", "false", any case,
        /// surrounding whitespace), exactly "1" and "0" are also taken.
        /// </summary>
        private static bool GetValueAsBool(string key, bool? currentValue, List<Setting>? settings, out bool value)
        {
            // A cached true or false is returned without consulting the list.
            if (currentValue.HasValue)
            {
                value = currentValue.Value;
                return true;
            }

            if (settings is not {Count: > 0})
            {
                // false serves both as the default and as a real setting, so a caller cannot tell
                // a missing list or key from a configured false.
                value = false;
                return false;
            }

            // Same ordinal, case-sensitive, first-match rule as the other helpers.
            var setting = settings.FirstOrDefault(
                setting => setting.Key.Equals(key, StringComparison.Ordinal)
            );

            // A missing key returns false with false, so nothing is cached and the next read looks
            // again.
            if (setting is null)
            {
                value = false;
                return false;
            }

            // Only when the standard parse fails are the numeric forms tried. " 1" or "yes" end up
            // as an uncached false.
            if (!bool.TryParse(setting.Value, out bool parsedValue))
            {
                // Reached only after bool.TryParse fails. "1" must match exactly, so "01" or "1 "
                // falls through to the uncached false at the end.
                if (setting.Value.Equals("1", StringComparison.Ordinal))
                {
                    value = true;
                    return true;
                }

                // A configured "0" is a real false and returns true, so it is cached, unlike the
                // uncached false from a missing key or unknown text.
                if (setting.Value.Equals("0", StringComparison.Ordinal))
                {
                    value = false;
                    return true;
                }

                // Any other text counts as not found rather than false, so it is read again next
                // time.
                value = false;
                return false;
            }

            // Example: " TRUE " passes bool.TryParse, gives true, and is cached by the caller.
            value = parsedValue;
            return true;
        }

        /// <summary>
        /// Hands a downloaded settings list to one group. The list is stored by reference, not
        /// copied. Values cached from an earlier list stay in place, because only uncached
        /// properties look at the new list.
        /// </summary>
        public void SetSettingsList(ConfigurationGroup configurationGroup, List<Setting> settingsList)
        {
            // Routes the list to exactly one group; the other groups keep whatever list they
            // already had.
            switch (configurationGroup)
            {
                case ConfigurationGroup.Messaging:
                {
                    // Reading the Messaging property here creates the group if it does not exist
                    // yet, so the list always lands on the instance later reads use.
                    Messaging.SettingsList = settingsList;
                    break;
                }
                case ConfigurationGroup.Payment:
                {
                    // Replacing Payment's list does not clear its cache fields, so Payment values
                    // already read keep their earlier values.
                    Payment.SettingsList = settingsList;
                    break;
                }
                case ConfigurationGroup.Identity:
                {
                    // Only Identity properties that have not cached a value will see the entries
                    // in this new list.
                    Identity.SettingsList = settingsList;
                    break;
                }
                case ConfigurationGroup.Vehicle:
                {
                    // Assigned by reference, so later additions or edits the caller makes to this
                    // same list are visible to Vehicle properties that have not cached a value
                    // yet.
                    Vehicle.SettingsList = settingsList;
                    break;
                }
                // Any value outside the four groups handled above throws
                // InvalidEnumArgumentException instead of being ignored.
                default:
                {
                    // The exception carries the parameter name and the raw integer behind the enum
                    // value; for example a value cast from 9 is reported as 9.
                    throw new InvalidEnumArgumentException(nameof(configurationGroup),
                        (int) configurationGroup, typeof(ConfigurationGroup));
                }
            }
        }

        #endregion

        /// <summary>
        /// Holds a list for the Messaging group but reads no keys from it.
        /// </summary>
        public sealed class MessagingConfigurations
        {
            /* No Props Defined Yet */

            public List<Setting>? SettingsList;
        }

        /// <summary>
        /// Payment settings. Each getter caches the first successful lookup for the lifetime of
        /// this instance. A failed lookup returns the type default without caching it.
        /// </summary>
        public sealed class PaymentConfigurations
        {
            /// <summary>
            /// Each nullable field caches one property below. Null means no successful lookup yet,
            /// and nothing in this class sets a field back to null.
            /// </summary>
            private int? _dailyKiloMeterLimit;
            private int? _defaultPickUpHour;
            private int? _defaultDropOffHour;
            private int? _defaultDropOffMinute;
            private int? _defaultDropOffSecond;
            /// <summary>
            /// String caches count as unset when null or whitespace, so an empty configured value
            /// is stored here but does not stop later searches.
            /// </summary>
            private string? _fawryPayDalberexMerchantCode;
            private string? _fawryPaySecureKey;
            private string? _dalberexMerchantCode;
            private string? _dalberexMerchantSecuredCode;
            private string? _fawryPayChannelCode;
            private string? _fawryPaySuccessUrl;
            private string? _fawryPayFailUrl;
            /// <summary>
            /// Bool caches hold a value only after a successful parse, including a configured "0"
            /// or "false".
            /// </summary>
            private bool? _referralRewardUserBothCases;
            private int? _carDeliveryMinimumDistanceInKm;
            private string? _trafficFineInvoiceTypeCode;
            private string? _accidentInvoiceTypeCode;
            private string? _otherInvoiceTypeCode;
            private string? _refundItemLineTypeCode;
            private string? _refundFeesItemLineTypeCode;
            private string? _refundItemLineCategoryCode;
            private string? _refundFeesItemLineCategoryCode;
            private bool? _enableGenerateDalberexCommission;
            /// <summary>
            /// Double cache for the one fractional Payment setting, filled only after a successful
            /// culture-dependent parse.
            /// </summary>
            private double? _accidentDalberexFeesFromDriver;
            private string? _refundItemLineDescriptionEn;
            private string? _refundItemLineDescriptionAr;
            private string? _refundFeesItemLineDescriptionEn;
            private string? _refundFeesItemLineDescriptionAr;
            private string? _refundInvoiceDescriptionEn;
            private string? _refundInvoiceDescriptionAr;

            /// <summary>
            /// Public field normally assigned by SetSettingsList. It can also be set directly, and
            /// either way each uncached getter reads whatever the list holds at the moment of the
            /// lookup.
            /// </summary>
            public List<Setting>? SettingsList;

            /// <summary>
            /// Returns 0 while the list is missing or the value does not parse as an integer.
            /// </summary>
            public int DailyKiloMeterLimit
            {
                // Pattern shared by the getters in this group: ask the helper with the key
                // constant and this property's cache, store the result only when the helper
                // reports success, then return it.
                get
                {
                    // Example: with the list holding this key as "250", the first read parses and
                    // caches 250. A later list with "300" is never seen, because the cache answers
                    // first.
                    if (GetValueAsInt(Settings.Settings.Payment.DailyKiloMetersLimit, _dailyKiloMeterLimit, SettingsList, out int value))
                    {
                        _dailyKiloMeterLimit = value;
                    }

                    // value is the cached, freshly parsed or default 0 result; the same local
                    // covers all three cases.
                    return value;
                }
            }

            /// <summary>
            /// Hour-of-day values are returned as given; no 0–23 range is enforced here.
            /// </summary>
            public int DefaultPickUpHour
            {
                get
                {
                    // Payment and Vehicle each have a DefaultPickUpHour. This one reads the
                    // Settings.Settings.Payment constant and keeps its own cache.
                    if (GetValueAsInt(Settings.Settings.Payment.DefaultPickUpHour, _defaultPickUpHour, SettingsList, out int value))
                    {
                        _defaultPickUpHour = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// The drop-off hour, minute and second are cached independently. If only the minute
            /// key is missing, the hour and second still return their values while the minute reads
            /// 0.
            /// </summary>
            public int DefaultDropOffHour
            {
                get
                {
                    if (GetValueAsInt(Settings.Settings.Payment.DefaultDropOffHour, _defaultDropOffHour, SettingsList, out int value))
                    {
                        _defaultDropOffHour = value;
                    }

                    return value;
                }
            }

            public int DefaultDropOffMinute
            {
                get
                {
                    if (GetValueAsInt(Settings.Settings.Payment.DefaultDropOffMinute, _defaultDropOffMinute, SettingsList, out int value))
                    {
                        _defaultDropOffMinute = value;
                    }

                    return value;
                }
            }

            public int DefaultDropOffSecond
            {
                get
                {
                    // A second value such as 75 is returned unchanged; combining the hour, minute
                    // and second into a time is left to the caller.
                    if (GetValueAsInt(Settings.Settings.Payment.DefaultDropOffSecond, _defaultDropOffSecond, SettingsList, out int value))
                    {
                        _defaultDropOffSecond = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// The string getters in this group return string.Empty when the key is absent. Callers
            /// cannot tell that apart from a configured empty value.
            /// </summary>
            public string FawryPayDalberexMerchantCode
            {
                get
                {
                    // Cached once found; a later list with a different merchant code is ignored
                    // for the life of this instance.
                    if (GetValueAsString(Settings.Settings.Payment.FawryPayDalberexMerchantCode, _fawryPayDalberexMerchantCode, SettingsList, out string value))
                    {
                        _fawryPayDalberexMerchantCode = value;
                    }

                    return value;
                }
            }

            public string FawryPaySecureKey
            {
                get
                {
                    // A configured empty value is returned as "" and, since the string cache
                    // treats it as unset, the list is searched on every read.
                    if (GetValueAsString(Settings.Settings.Payment.FawryPaySecureKey, _fawryPaySecureKey, SettingsList, out string value))
                    {
                        _fawryPaySecureKey = value;
                    }

                    return value;
                }
            }

            public string DalberexMerchantCode
            {
                get
                {
                    // Read the same way as the other Payment strings: exact key match, raw
                    // untrimmed text, cached after the first hit.
                    if (GetValueAsString(Settings.Settings.Payment.DalberexMerchantCode, _dalberexMerchantCode, SettingsList, out string value))
                    {
                        _dalberexMerchantCode = value;
                    }

                    return value;
                }
            }

            public string DalberexMerchantSecuredCode
            {
                get
                {
                    // An absent key returns string.Empty and is looked up again on the next read.
                    if (GetValueAsString(Settings.Settings.Payment.DalberexMerchantSecuredCode, _dalberexMerchantSecuredCode, SettingsList, out string value))
                    {
                        _dalberexMerchantSecuredCode = value;
                    }

                    return value;
                }
            }

            public string FawryPayChannelCode
            {
                get
                {
                    // Returned as raw text; no format or length check is applied to the channel
                    // code.
                    if (GetValueAsString(Settings.Settings.Payment.FawryPayChannelCode, _fawryPayChannelCode, SettingsList, out string value))
                    {
                        _fawryPayChannelCode = value;
                    }

                    return value;
                }
            }

            public string FawryPaySuccessUrl
            {
                get
                {
                    // The URL text is returned without any check that it is a well-formed absolute
                    // URI.
                    if (GetValueAsString(Settings.Settings.Payment.FawryPaySuccessUrl, _fawryPaySuccessUrl, SettingsList, out string value))
                    {
                        _fawryPaySuccessUrl = value;
                    }

                    return value;
                }
            }

            public string FawryPayFailUrl
            {
                get
                {
                    // The success and fail URLs are separate keys, so one can be present while the
                    // other reads as an empty string.
                    if (GetValueAsString(Settings.Settings.Payment.FawryPayFailUrl, _fawryPayFailUrl, SettingsList, out string value))
                    {
                        _fawryPayFailUrl = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Accepts "true"/"false" in any case, or "1"/"0". Anything else reads as false.
            /// </summary>
            public bool ReferralRewardUserBothCases
            {
                get
                {
                    // Example: "1" reads as true and is cached; "yes" reads as false and is looked
                    // up again on the next read.
                    if (GetValueAsBool(Settings.Settings.Payment.ReferralRewardUserBothCases, _referralRewardUserBothCases, SettingsList, out bool value))
                    {
                        _referralRewardUserBothCases = value;
                    }

                    return value;
                }
            }

            public int CarDeliveryMinimumDistanceInKm
            {
                get
                {
                    // Payment reads this distance through a key constant, while
                    // VehicleConfigurations reads the literal "CarDeliveryMinimumDistanceInKM".
                    // The two properties use separate lists and caches and can return different
                    // values.
                    if (GetValueAsInt(Settings.Settings.Payment.CarDeliveryMinimumDistanceInKm,
                        _carDeliveryMinimumDistanceInKm, SettingsList, out int value))
                    {
                        _carDeliveryMinimumDistanceInKm = value;
                    }

                    return value;
                }
            }

            public string TrafficFineInvoiceTypeCode
            {
                get
                {
                    // The three invoice type codes (traffic fine, accident, other) are independent
                    // keys; a missing one returns an empty string without affecting the others.
                    if (GetValueAsString(Settings.Settings.Payment.TrafficFineInvoiceTypeCode,
                        _trafficFineInvoiceTypeCode, SettingsList, out string value))
                    {
                        _trafficFineInvoiceTypeCode = value;
                    }

                    return value;
                }
            }

            public string AccidentInvoiceTypeCode
            {
                get
                {
                    // Cached after the first successful lookup, like the other invoice type codes.
                    if (GetValueAsString(Settings.Settings.Payment.AccidentInvoiceTypeCode,
                        _accidentInvoiceTypeCode, SettingsList, out string value))
                    {
                        _accidentInvoiceTypeCode = value;
                    }

                    return value;
                }
            }

            public string OtherInvoiceTypeCode
            {
                get
                {
                    // Returned as stored text with no trimming.
                    if (GetValueAsString(Settings.Settings.Payment.OtherInvoiceTypeCode,
                        _otherInvoiceTypeCode, SettingsList, out string value))
                    {
                        _otherInvoiceTypeCode = value;
                    }

                    return value;
                }
            }

            public string RefundItemLineTypeCode
            {
                get
                {
                    // The type and category codes for refund item lines and refund fee lines are
                    // four separate keys; nothing here ties them together.
                    if (GetValueAsString(Settings.Settings.Payment.RefundItemLineTypeCode,
                        _refundItemLineTypeCode, SettingsList, out string value))
                    {
                        _refundItemLineTypeCode = value;
                    }

                    return value;
                }
            }

            public string RefundFeesItemLineTypeCode
            {
                get
                {
                    // A missing key returns an empty string and the lookup repeats on each read.
                    if (GetValueAsString(Settings.Settings.Payment.RefundFeesItemLineTypeCode,
                        _refundFeesItemLineTypeCode, SettingsList, out string value))
                    {
                        _refundFeesItemLineTypeCode = value;
                    }

                    return value;
                }
            }

            public string RefundItemLineCategoryCode
            {
                get
                {
                    // Read and cached the same way as the refund type codes.
                    if (GetValueAsString(Settings.Settings.Payment.RefundItemLineCategoryCode,
                        _refundItemLineCategoryCode, SettingsList, out string value))
                    {
                        _refundItemLineCategoryCode = value;
                    }

                    return value;
                }
            }

            public string RefundFeesItemLineCategoryCode
            {
                get
                {
                    // Independent of RefundItemLineCategoryCode; each has its own key and cache.
                    if (GetValueAsString(Settings.Settings.Payment.RefundFeesItemLineCategoryCode,
                        _refundFeesItemLineCategoryCode, SettingsList, out string value))
                    {
                        _refundFeesItemLineCategoryCode = value;
                    }

                    return value;
                }
            }

            public bool EnableGenerateDalberexCommission
            {
                get
                {
                    // A missing key and a configured "false" both return false, but only the
                    // configured one is cached.
                    if (GetValueAsBool(Settings.Settings.Payment.EnableGenerateDalberexCommission,
                        _enableGenerateDalberexCommission, SettingsList, out bool value))
                    {
                        _enableGenerateDalberexCommission = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Parsed with the current culture (see GetValueAsDouble), so the server text must use
            /// that culture's decimal separator.
            /// </summary>
            public double AccidentDalberexFeesFromDriver
            {
                get
                {
                    // Example: under a culture with a period decimal mark, "12.5" gives 12.5 and
                    // is cached, while "abc" gives 0 uncached.
                    if (GetValueAsDouble(Settings.Settings.Payment.AccidentDalberexFeesFromDriver,
                        _accidentDalberexFeesFromDriver, SettingsList, out double value))
                    {
                        _accidentDalberexFeesFromDriver = value;
                    }

                    return value;
                }
            }

            public string RefundItemLineDescriptionEn
            {
                get
                {
                    // English and Arabic texts are separate keys with no fallback: if only the
                    // English key is present, the Arabic property returns an empty string.
                    if (GetValueAsString(Settings.Settings.Payment.RefundItemLineDescriptionEn,
                        _refundItemLineDescriptionEn, SettingsList, out string value))
                    {
                        _refundItemLineDescriptionEn = value;
                    }

                    return value;
                }
            }

            public string RefundItemLineDescriptionAr
            {
                get
                {
                    // Returned as stored; no check is made that the text is in Arabic script.
                    if (GetValueAsString(Settings.Settings.Payment.RefundItemLineDescriptionAr,
                        _refundItemLineDescriptionAr, SettingsList, out string value))
                    {
                        _refundItemLineDescriptionAr = value;
                    }

                    return value;
                }
            }

            public string RefundFeesItemLineDescriptionEn
            {
                get
                {
                    // Fee-line descriptions are distinct from the item-line descriptions above,
                    // each pair with its own keys.
                    if (GetValueAsString(Settings.Settings.Payment.RefundFeesItemLineDescriptionEn,
                        _refundFeesItemLineDescriptionEn, SettingsList, out string value))
                    {
                        _refundFeesItemLineDescriptionEn = value;
                    }

                    return value;
                }
            }

            public string RefundFeesItemLineDescriptionAr
            {
                get
                {
                    // Arabic counterpart of the fee-line description, with no fallback to the
                    // English text.
                    if (GetValueAsString(Settings.Settings.Payment.RefundFeesItemLineDescriptionAr,
                        _refundFeesItemLineDescriptionAr, SettingsList, out string value))
                    {
                        _refundFeesItemLineDescriptionAr = value;
                    }

                    return value;
                }
            }

            public string RefundInvoiceDescriptionEn
            {
                get
                {
                    // Invoice-level description, separate from the item-line and fee-line texts.
                    if (GetValueAsString(Settings.Settings.Payment.RefundInvoiceDescriptionEn,
                        _refundInvoiceDescriptionEn, SettingsList, out string value))
                    {
                        _refundInvoiceDescriptionEn = value;
                    }

                    return value;
                }
            }

            public string RefundInvoiceDescriptionAr
            {
                get
                {
                    // Like the other Arabic texts, an absent key gives an empty string rather than
                    // the English value.
                    if (GetValueAsString(Settings.Settings.Payment.RefundInvoiceDescriptionAr,
                        _refundInvoiceDescriptionAr, SettingsList, out string value))
                    {
                        _refundInvoiceDescriptionAr = value;
                    }

                    return value;
                }
            }
        }

        /// <summary>
        /// Identity settings: contact details, working times, driver age bounds, SMS/OTP limits and
        /// storage locations. Caching follows the same rules as PaymentConfigurations.
        /// </summary>
        public sealed class IdentityConfigurations
        {
            /// <summary>
            /// Same caching convention as the Payment group: null means no successful lookup yet.
            /// </summary>
            private string? _defaultCountry;
            private string? _contactUsPhoneNumber;
            private string? _facebookId;
            private string? _instagramId;
            private string? _telegramId;
            private string? _whatsAppId;
            private string? _workingHoursStart;
            private string? _workingHoursEnd;
            private string? _workingHoursStartWhatsApp;
            private string? _workingHoursEndWhatsApp;
            private string? _workingDaysStart;
            private string? _workingDaysEnd;
            private string? _workingDaysStartWhatsApp;
            private string? _workingDaysEndWhatsApp;
            private int? _minRatingsCount;
            private int? _minimumDriverAge;
            private int? _maximumDriverAge;
            private int? _durationDealersAndSubDealersSupportVehiclesAfterManufactureYear;
            private int? _durationToBlockReSendSmsInMinutes;
            private int? _maximumNumberOfAllowedForgotPasswordSms;
            private int? _maximumNumberOfAllowedVerificationSms;
            private int? _otpExpiryDurationInSeconds;
            /// <summary>
            /// Holds the split phone list. Unlike the scalar caches it is filled directly by the
            /// getter, not through a lookup helper.
            /// </summary>
            private string[]? _otpVerificatorPhoneNumbers;
            private string? _dalberexAzureBlobBaseUrl;
            private string? _dalberexAzureBlobConnectionString;
            private string? _dalberexAzureBlobContainer;
            private string? _dalberexAzureBlobIdentityLogicalFolder;
            private string? _dalberexAzureBlobVehicleLogicalFolder;
            private int? _graceDurationAfterVehicleLicenseExpiryInMonths;
            private int? _durationBeforeLicenseExpiryForNotificationInDays;

            /// <summary>
            /// Public list field assigned by SetSettingsList for the Identity group and read at
            /// lookup time by every uncached getter here.
            /// </summary>
            public List<Setting>? SettingsList;

            public string DefaultCountry
            {
                get
                {
                    // Returned as raw text; no country-code format is checked.
                    if (GetValueAsString(Settings.Settings.Identity.DefaultCountry, _defaultCountry, SettingsList, out string value))
                    {
                        _defaultCountry = value;
                    }

                    return value;
                }
            }

            public string ContactUsPhoneNumber
            {
                get
                {
                    // Separate from VehicleConfigurations.ContactUsPhoneNumber, which reads the
                    // key "DalberexTeamContactNumber" into its own cache, so the two contact
                    // numbers can differ.
                    if (GetValueAsString(Settings.Settings.Identity.ContactUsPhoneNumber,
                        _contactUsPhoneNumber, SettingsList, out string value))
                    {
                        _contactUsPhoneNumber = value;
                    }

                    return value;
                }
            }


            public string FacebookId
            {
                get
                {
                    // Each social-media ID is an independent key; an absent one returns an empty
                    // string.
                    if (GetValueAsString(Settings.Settings.Identity.FacebookId,
                        _facebookId, SettingsList, out string value))
                    {
                        _facebookId = value;
                    }

                    return value;
                }
            }


            public string InstagramId
            {
                get
                {
                    // Cached after the first non-empty hit, like the other IDs.
                    if (GetValueAsString(Settings.Settings.Identity.InstagramId,
                        _instagramId, SettingsList, out string value))
                    {
                        _instagramId = value;
                    }

                    return value;
                }
            }


            public string TelegramId
            {
                get
                {
                    // Returned as the raw setting text, with no trimming.
                    if (GetValueAsString(Settings.Settings.Identity.TelegramId,
                        _telegramId, SettingsList, out string value))
                    {
                        _telegramId = value;
                    }

                    return value;
                }
            }


            public string WhatsAppId
            {
                get
                {
                    // Independent of the WhatsApp working-time keys below.
                    if (GetValueAsString(Settings.Settings.Identity.WhatsAppId,
                        _whatsAppId, SettingsList, out string value))
                    {
                        _whatsAppId = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Working-time values stay raw text. Any time or day parsing happens in the caller.
            /// </summary>
            public string WorkingHoursStart
            {
                get
                {
                    // The WhatsApp start and end keys are separate from the general ones, so the
                    // WhatsApp window can be configured apart from the main working hours.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingHoursStart,
                        _workingHoursStart, SettingsList, out string value))
                    {
                        _workingHoursStart = value;
                    }

                    return value;
                }
            }

            public string WorkingHoursEnd
            {
                get
                {
                    // Start and end are not compared here; an end earlier than the start is
                    // returned as given.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingHoursEnd,
                        _workingHoursEnd, SettingsList, out string value))
                    {
                        _workingHoursEnd = value;
                    }

                    return value;
                }
            }

            public string WorkingHoursStartWhatsApp
            {
                get
                {
                    // A missing WhatsApp time returns an empty string; nothing falls back to
                    // WorkingHoursStart.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingHoursStartWhatsApp,
                        _workingHoursStartWhatsApp, SettingsList, out string value))
                    {
                        _workingHoursStartWhatsApp = value;
                    }

                    return value;
                }
            }

            public string WorkingHoursEndWhatsApp
            {
                get
                {
                    // Paired with WorkingHoursStartWhatsApp only by name; each key is read and
                    // cached separately.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingHoursEndWhatsApp,
                        _workingHoursEndWhatsApp, SettingsList, out string value))
                    {
                        _workingHoursEndWhatsApp = value;
                    }

                    return value;
                }
            }

            public string WorkingDaysStart
            {
                get
                {
                    // Day values are raw strings as well; no mapping to a DayOfWeek happens here.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingDaysStart,
                        _workingDaysStart, SettingsList, out string value))
                    {
                        _workingDaysStart = value;
                    }

                    return value;
                }
            }

            public string WorkingDaysEnd
            {
                get
                {
                    // An absent key gives an empty string rather than a default day.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingDaysEnd,
                        _workingDaysEnd, SettingsList, out string value))
                    {
                        _workingDaysEnd = value;
                    }

                    return value;
                }
            }

            public string WorkingDaysStartWhatsApp
            {
                get
                {
                    // WhatsApp day range keys are independent of the general day range.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingDaysStartWhatsApp,
                        _workingDaysStartWhatsApp, SettingsList, out string value))
                    {
                        _workingDaysStartWhatsApp = value;
                    }

                    return value;
                }
            }

            public string WorkingDaysEndWhatsApp
            {
                get
                {
                    // Cached after the first non-empty value, like the other working-time strings.
                    if (GetValueAsString(Settings.Settings.Identity.WorkingDaysEndWhatsApp,
                        _workingDaysEndWhatsApp, SettingsList, out string value))
                    {
                        _workingDaysEndWhatsApp = value;
                    }

                    return value;
                }
            }

            public int MinRatingsCount
            {
                get
                {
                    // A missing key gives 0, so a check of count >= MinRatingsCount passes for any
                    // non-negative count.
                    if (GetValueAsInt(Settings.Settings.Identity.MinRatingsCount, _minRatingsCount, SettingsList, out int value))
                    {
                        _minRatingsCount = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// MinimumDriverAge and MaximumDriverAge are read independently. Nothing here checks
            /// that the minimum is not above the maximum.
            /// </summary>
            public int MinimumDriverAge
            {
                get
                {
                    // Example: with "21" and "70" configured, the two properties return 21 and 70;
                    // if the maximum key is missing, MaximumDriverAge returns 0.
                    if (GetValueAsInt(Settings.Settings.Identity.MinimumDriverAge, _minimumDriverAge, SettingsList, out int value))
                    {
                        _minimumDriverAge = value;
                    }

                    return value;
                }
            }

            public int MaximumDriverAge
            {
                get
                {
                    // Read and cached independently of MinimumDriverAge.
                    if (GetValueAsInt(Settings.Settings.Identity.MaximumDriverAge, _maximumDriverAge, SettingsList, out int value))
                    {
                        _maximumDriverAge = value;
                    }

                    return value;
                }
            }

            public int DurationDealersAndSubDealersSupportVehiclesAfterManufactureYear
            {
                get
                {
                    // Reads an Identity key constant; VehicleConfigurations has a property of the
                    // same name that reads "DealerAndSubDealerSupportingYears" into a separate
                    // cache.
                    if (GetValueAsInt(Settings.Settings.Identity.DurationDealersAndSubDealersSupportVehiclesAfterManufactureYear,
                        _durationDealersAndSubDealersSupportVehiclesAfterManufactureYear, SettingsList, out int value))
                    {
                        _durationDealersAndSubDealersSupportVehiclesAfterManufactureYear = value;
                    }

                    return value;
                }
            }

            public int DurationToBlockReSendSmsInMinutes
            {
                get
                {
                    // A missing or unparsable value yields 0 minutes, uncached.
                    if (GetValueAsInt(Settings.Settings.Identity.DurationToBlockReSendSmsInMinutes,
                        _durationToBlockReSendSmsInMinutes, SettingsList, out int value))
                    {
                        _durationToBlockReSendSmsInMinutes = value;
                    }

                    return value;
                }
            }

            public int MaximumNumberOfAllowedForgotPasswordSms
            {
                get
                {
                    // The forgot-password and verification SMS caps are separate keys; each reads
                    // 0 when absent or unparsable.
                    if (GetValueAsInt(Settings.Settings.Identity.MaximumNumberOfAllowedForgotPasswordSms,
                        _maximumNumberOfAllowedForgotPasswordSms, SettingsList, out int value))
                    {
                        _maximumNumberOfAllowedForgotPasswordSms = value;
                    }

                    return value;
                }
            }

            public int MaximumNumberOfAllowedVerificationSms
            {
                get
                {
                    // Cached after the first successful parse, independent of the forgot-password
                    // cap.
                    if (GetValueAsInt(Settings.Settings.Identity.MaximumNumberOfAllowedVerificationSms,
                        _maximumNumberOfAllowedVerificationSms, SettingsList, out int value))
                    {
                        _maximumNumberOfAllowedVerificationSms = value;
                    }

                    return value;
                }
            }

            public int OtpExpiryDurationInSeconds
            {
                get
                {
                    // Seconds as a whole number: "90" gives 90, while "90.5" fails to parse and
                    // returns 0 uncached.
                    if (GetValueAsInt(Settings.Settings.Identity.OtpExpiryDurationInSeconds,
                        _otpExpiryDurationInSeconds, SettingsList, out int value))
                    {
                        _otpExpiryDurationInSeconds = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Comma-separated list, trimmed per entry. Example: " 100, ,200," gives ["100",
            /// "200"]. The cached array is returned by reference, so a caller that edits it changes
            /// what every later read sees.
            /// </summary>
            public string[] OtpVerificatorPhoneNumbers
            {
                get
                {
                    // Null means not built yet. An empty array, such as one built from an empty
                    // value, counts as built and is never rebuilt.
                    if (_otpVerificatorPhoneNumbers != null)
                    {
                        return _otpVerificatorPhoneNumbers;
                    }

                    // Null is passed for the cache because the array field above does the caching.
                    // When the key is missing, nothing is stored and the lookup repeats on the
                    // next read.
                    if (!GetValueAsString(Settings.Settings.Identity.OtpVerificatorPhoneNumbers, null, SettingsList, out string value))
                    {
                        // Array.Empty returns a shared empty array that is not stored in the
                        // field, so the next read tries the lookup again.
                        return Array.Empty<string>();
                    }

                    // RemoveEmptyEntries drops only "" pieces. The Where is what drops
                    // whitespace-only pieces such as " " before they are trimmed.
                    _otpVerificatorPhoneNumbers = value
                        .Split(',', StringSplitOptions.RemoveEmptyEntries)
                        .Where(s => !String.IsNullOrWhiteSpace(s))
                        .Select(s => s.Trim())
                        .ToArray();

                    // Returns the array just built and cached, so later reads take the early
                    // return above.
                    return _otpVerificatorPhoneNumbers;
                }
            }

            public string DalberexAzureBlobBaseUrl
            {
                get
                {
                    // The blob base URL, container and folder names are read independently and
                    // returned as stored; joining them into a path is left to the caller.
                    if (GetValueAsString(Settings.Settings.Identity.DalberexAzureBlobBaseUrl,
                        _dalberexAzureBlobBaseUrl, SettingsList, out string value))
                    {
                        _dalberexAzureBlobBaseUrl = value;
                    }

                    return value;
                }
            }

            /// <summary>
            /// Read from the downloaded list like any other string and cached in memory for the
            /// life of this instance.
            /// </summary>
            public string DalberexAzureBlobConnectionString
            {
                get
                {
                    // An absent key returns an empty string and is looked up again on each read.
                    if (GetValueAsString(Settings.Settings.Identity.DalberexAzureBlobConnectionString,
                        _dalberexAzureBlobConnectionString, SettingsList, out string value))
                    {
                        _dalberexAzureBlobConnectionString = value;
                    }

                    return value;
                }
            }


            public string DalberexAzureBlobContainer
            {
                get
                {
                    // Cached once found; a later list with a different container name is not seen.
                    if (GetValueAsString(Settings.Settings.Identity.DalberexAzureBlobContainer,
                        _dalberexAzureBlobContainer, SettingsList, out string value))
                    {
                        _dalberexAzureBlobContainer = value;
                    }

                    return value;
                }
            }

            public string DalberexAzureBlobIdentityLogicalFolder
            {
                get
                {
                    // The identity and vehicle logical folders are two separate keys within this
                    // one group.
                    if (GetValueAsString(Settings.Settings.Identity.DalberexAzureBlobIdentityLogicalFolder,
                        _dalberexAzureBlobIdentityLogicalFolder, SettingsList, out string value))
                    {
                        _dalberexAzureBlobIdentityLogicalFolder = value;
                    }

                    return value;
                }
            }

            public string DalberexAzureBlobVehicleLogicalFolder
            {
                get
                {
                    // Independent of the identity folder; either can be present without the other.
                    if (GetValueAsString(Settings.Settings.Identity.DalberexAzureBlobVehicleLogicalFolder,
                        _dalberexAzureBlobVehicleLogicalFolder, SettingsList, out string value))
                    {
                        _dalberexAzureBlobVehicleLogicalFolder = value;
                    }

                    return value;
                }
            }

            public int GraceDurationAfterVehicleLicenseExpiryInMonths
            {
                get
                {
                    // Identity has its own grace-period property through a key constant;
                    // VehicleConfigurations reads "LicenseExpiryGracePeriodInMonths" into a
                    // separate cache.
                    if (GetValueAsInt(Settings.Settings.Identity.GraceDurationAfterVehicleLicenseExpiryInMonths, _graceDurationAfterVehicleLicenseExpiryInMonths, SettingsList, out int value))
                    {
                        _graceDurationAfterVehicleLicenseExpiryInMonths = value;
                    }

                    return value;
                }
            }

            public int DurationBeforeLicenseExpiryForNotificationInDays
            {
                get
                {
                    // Separate from the Vehicle property of the same name, which reads
                    // "DaysBeforeNotifyingLisenceExpirey".
                    if (GetValueAsInt(Settings.Settings.Identity.DurationBeforeLicenseExpiryForNotificationInDays, _durationBeforeLicenseExpiryForNotificationInDays, SettingsList, out int value))
                    {
                        _durationBeforeLicenseExpiryForNotificationInDays = value;
                    }

                    return value;
                }
            }
        }

        /// <summary>
        /// Vehicle and booking settings. Unlike the other groups, keys here are string literals
        /// rather than Settings.Settings constants, so renaming a key on the server means editing
        /// the literal here. Several property names differ from their keys, for example
        /// DefaultNumberOfServiceCentersChosen reads "DefualtServiceCentersNumber".
        /// </summary>
        public sealed class VehicleConfigurations
        {
            /// <summary>
            /// Caches for the Vehicle group; each pairs with one expression-bodied property and
            /// follows the null-means-unread rule.
            /// </summary>
            private bool? _autoCareInspectionOptional;
            private bool? _ratingRequired;
            private bool? _enableAutoPublish;
            private int? _fuelRate;
            private int? _fuelTankCapacity;
            private int? _defaultServiceCentersNumber;
            private int? _durationDealersAndSubDealersSupportVehiclesAfterManufactureYear;
            private int? _durationToExpirePendingRequestInHours;
            private int? _durationToExpireSameDayBookingPendingRequestInHours;
            private int? _durationToExpireExtensionPendingRequestInHours;
            private int? _durationToPayAcceptedRequestInHours;
            private int? _durationToPaySameDayBookingAcceptedRequestInHours;
            private int? _durationToPayExtenstionAcceptedRequestInHours;
            private int? _maxNumberOfPendingRequestsForDriverAtATime;
            private int? _defaultPickUpHour;
            private int? _defaultDropOffHour;
            private int? _defaultDropOffMinute;
            private int? _startOfActiveHours;
            private int? _endOfActiveHours;
            private int? _minimumTripDurationInDays;
            private int? _minimumTripDurationInHours;
            private int? _maximumTripDurationInDays;
            private int? _minimumExtensionTripDurationInHours;
            private int? _advanceNoticeDurationBeforeBookingInDays;
            private int? _durationToBlockBookingBeforeVehicleLicenseExpiryInDays;
            private int? _graceDurationAfterVehicleLicenseExpiryInMonths;
            private int? _durationBeforeLicenseExpiryForNotificationInDays;
            private int? _durationBeforePickupToExpireAcceptedRequestInDays;
            private int? _dailyKiloMetersLimit;
            private double? _ownerWeeklyDiscount;
            private double? _ownerFortnightlyDiscount;
            private double? _ownerMonthlyDiscount;
            private int? _standardInsuranceMinimumDailyRate;
            private int? _premiumInsuranceMinimumDailyRate;
            private int? _carDeliveryMinimumDistanceInKm;
            private int? _carDeliveryMaximumDistanceInKm;
            /// <summary>
            /// Null until CarDeliveryDistancesExamples builds it; an empty array, once built, still
            /// counts as cached.
            /// </summary>
            private int[]? _carDeliveryDistancesExamples;
            private int? _flexibleSearchRangeInDays;
            private string? _contactUsNumber;
            private int? _similarCarsRequestLimit;
            private int? _similarCarsPriceRange;
            private int? _similarCarsYearMinRange;
            /// <summary>
            /// Null until EarningGoals builds it from the comma-separated setting.
            /// </summary>
            private double[]? _earningGoals;
            private int? _durationToBlockPickUpBeforeStartTimeInHours;
            private int? _upperBoundDurationForShortTripsInDays;
            private bool? _enableShortTripBonus;
            private double? _shortTipBonusInPercentage;
            private int? _bookingCartMinimumItems;

            /// <summary>
            /// Public list field assigned by SetSettingsList for the Vehicle group; literal keys
            /// below are matched against it exactly.
            /// </summary>
            public List<Setting>? SettingsList;

            /// <summary>
            /// Same pattern in expression form. On success, (_field = value).Value stores the value
            /// in the cache and returns it. On failure, the uncached default is returned.
            /// </summary>
            public bool AutoCareInspectionOptional =>
                GetValueAsBool("AutoCareInspectionOptional", _autoCareInspectionOptional, SettingsList, out bool value)
                    ? (_autoCareInspectionOptional = value).Value
                    : value;

            /// <summary>
            /// A missing key reads false and is not cached, so RatingRequired looks again on each
            /// read until the key appears.
            /// </summary>
            public bool RatingRequired =>
                GetValueAsBool("RatingRequired", _ratingRequired, SettingsList, out bool value)
                    ? (_ratingRequired = value).Value
                    : value;

            /// <summary>
            /// Same bool rules: "True", "false" in any case, or exactly "1" or "0" are cached;
            /// other text reads as false.
            /// </summary>
            public bool EnableAutoPublish =>
                GetValueAsBool("EnableAutoPublish", _enableAutoPublish, SettingsList, out bool value)
                    ? (_enableAutoPublish = value).Value
                    : value;

            /// <summary>
            /// FuelRate is an int: "7" reads as 7, but "7.5" fails and returns 0.
            /// </summary>
            public int FuelRate =>
                GetValueAsInt("FuelRate", _fuelRate, SettingsList, out int value)
                    ? (_fuelRate = value).Value
                    : value;

            /// <summary>
            /// Integer capacity; a fractional value fails to parse and yields 0 uncached.
            /// </summary>
            public int FuelTankCapacity =>
                GetValueAsInt("FuelTankCapacity", _fuelTankCapacity, SettingsList, out int value)
                    ? (_fuelTankCapacity = value).Value
                    : value;

            /// <summary>
            /// The key is spelled as the server sends it; a lookup with any other spelling never
            /// matches.
            /// </summary>
            public int DefaultNumberOfServiceCentersChosen =>
                GetValueAsInt("DefualtServiceCentersNumber", _defaultServiceCentersNumber, SettingsList,
                    out int value)
                    ? (_defaultServiceCentersNumber = value).Value
                    : value;

            /// <summary>
            /// Reads "DealerAndSubDealerSupportingYears", not the Identity group's key constant,
            /// into a cache separate from the Identity property of the same name.
            /// </summary>
            public int DurationDealersAndSubDealersSupportVehiclesAfterManufactureYear =>
                GetValueAsInt("DealerAndSubDealerSupportingYears",
                    _durationDealersAndSubDealersSupportVehiclesAfterManufactureYear, SettingsList, out int value)
                    ? (_durationDealersAndSubDealersSupportVehiclesAfterManufactureYear = value).Value
                    : value;

            /// <summary>
            /// The pending-request expiry durations for normal, same-day and extension bookings are
            /// three keys; each defaults to 0 on its own.
            /// </summary>
            public int DurationToExpirePendingRequestInHours =>
                GetValueAsInt("PendingOwnerActionInHours",
                    _durationToExpirePendingRequestInHours, SettingsList, out int value)
                    ? (_durationToExpirePendingRequestInHours = value).Value
                    : value;

            /// <summary>
            /// Independent of DurationToExpirePendingRequestInHours; a missing same-day key reads 0
            /// even when the normal one is set.
            /// </summary>
            public int DurationToExpireSameDayBookingPendingRequestInHours =>
                GetValueAsInt("SameDayBookingPendingRequestExpiryInHours",
                    _durationToExpireSameDayBookingPendingRequestInHours, SettingsList, out int value)
                    ? (_durationToExpireSameDayBookingPendingRequestInHours = value).Value
                    : value;


            /// <summary>
            /// Extension-booking expiry, read and cached apart from the other two expiry durations.
            /// </summary>
            public int DurationToExpireExtensionPendingRequestInHours =>
                GetValueAsInt("ExtendedBookingPendingRequestExpiryInHours",
                    _durationToExpireExtensionPendingRequestInHours, SettingsList, out int value)
                    ? (_durationToExpireExtensionPendingRequestInHours = value).Value
                    : value;


            /// <summary>
            /// Paired with DurationToExpirePendingRequestInHours only by purpose; no relation
            /// between the two values is enforced.
            /// </summary>
            public int DurationToPayAcceptedRequestInHours =>
                GetValueAsInt("PendingDriverActionInHours",
                    _durationToPayAcceptedRequestInHours, SettingsList, out int value)
                    ? (_durationToPayAcceptedRequestInHours = value).Value
                    : value;

            /// <summary>
            /// Some keys carry a "Booking:" prefix and others do not. The prefix is part of the
            /// exact key that is matched.
            /// </summary>
            public int DurationToPaySameDayBookingAcceptedRequestInHours =>
                GetValueAsInt("Booking:SameDayBookingAcceptedRequestExpiryInHours",
                    _durationToPaySameDayBookingAcceptedRequestInHours, SettingsList, out int value)
                    ? (_durationToPaySameDayBookingAcceptedRequestInHours = value).Value
                    : value;


            /// <summary>
            /// Extension payment window, a separate key from the same-day and normal payment
            /// windows.
            /// </summary>
            public int DurationToPayExtenstionAcceptedRequestInHours =>
                GetValueAsInt("ExtendedBookingPendingDriverPaymentExpiryInHours",
                    _durationToPayExtenstionAcceptedRequestInHours, SettingsList, out int value)
                    ? (_durationToPayExtenstionAcceptedRequestInHours = value).Value
                    : value;


            /// <summary>
            /// "Booking:" is part of the literal key, so a server entry named without the prefix
            /// does not match and the property reads 0.
            /// </summary>
            public int MaximumNumberOfPendingRequestsForDriverAtATime =>
                GetValueAsInt("Booking:MaxNumberOfPendingRequestsForDriverAtATime",
                    _maxNumberOfPendingRequestsForDriverAtATime, SettingsList, out int value)
                    ? (_maxNumberOfPendingRequestsForDriverAtATime = value).Value
                    : value;

            /// <summary>
            /// Keys differ from the same-named PaymentConfigurations properties
            /// ("Booking:DefaultStartHour" here). The two groups can therefore return different
            /// values for DefaultPickUpHour.
            /// </summary>
            public int DefaultPickUpHour =>
                GetValueAsInt("Booking:DefaultStartHour",
                    _defaultPickUpHour, SettingsList, out int value)
                    ? (_defaultPickUpHour = value).Value
                    : value;

            /// <summary>
            /// This key has no "Booking:" prefix while DefaultDropOffMinute's does, so the two are
            /// matched under different naming.
            /// </summary>
            public int DefaultDropOffHour =>
                GetValueAsInt("MobileDefaultDropOffHour",
                    _defaultDropOffHour, SettingsList, out int value)
                    ? (_defaultDropOffHour = value).Value
                    : value;

            /// <summary>
            /// A minute value outside 0–59 is returned unchanged.
            /// </summary>
            public int DefaultDropOffMinute =>
                GetValueAsInt("Booking:DefaultEndMinute",
                    _defaultDropOffMinute, SettingsList, out int value)
                    ? (_defaultDropOffMinute = value).Value
                    : value;

            /// <summary>
            /// Example: "8" and "22" make StartOfActiveHours 8 and EndOfActiveHours 22; nothing
            /// checks that the start comes before the end.
            /// </summary>
            public int StartOfActiveHours =>
                GetValueAsInt("StartOfActiveHours",
                    _startOfActiveHours, SettingsList, out int value)
                    ? (_startOfActiveHours = value).Value
                    : value;

            /// <summary>
            /// The lookup key is a literal taken as written; it is matched exactly like every other
            /// key.
            /// </summary>
            public int EndOfActiveHours =>
                GetValueAsInt("EndOfActiveHours",
                    _endOfActiveHours, SettingsList, out int value)
                    ? (_endOfActiveHours = value).Value
                    : value;

            /// <summary>
            /// Trip minimums come from a days key and an hours key, read and cached independently.
            /// </summary>
            public int MinimumTripDurationInDays =>
                GetValueAsInt("MinimumTripDurationInDays",
                    _minimumTripDurationInDays, SettingsList, out int value)
                    ? (_minimumTripDurationInDays = value).Value
                    : value;

            /// <summary>
            /// Reads "MinimumBookingTripHours"; it is not derived from MinimumTripDurationInDays.
            /// </summary>
            public int MinimumTripDurationInHours =>
                GetValueAsInt("MinimumBookingTripHours",
                    _minimumTripDurationInHours, SettingsList, out int value)
                    ? (_minimumTripDurationInHours = value).Value
                    : value;

            /// <summary>
            /// A missing key reads 0, which is not replaced by any default maximum here.
            /// </summary>
            public int MaximumTripDurationInDays =>
                GetValueAsInt("MaximumTripDays",
                    _maximumTripDurationInDays, SettingsList, out int value)
                    ? (_maximumTripDurationInDays = value).Value
                    : value;

            /// <summary>
            /// Hours as a whole number; "1.5" fails and yields 0 uncached.
            /// </summary>
            public int MinimumExtensionTripDurationInHours =>
                GetValueAsInt("MinExtensionTripDurationByHours",
                    _minimumExtensionTripDurationInHours, SettingsList, out int value)
                    ? (_minimumExtensionTripDurationInHours = value).Value
                    : value;

            /// <summary>
            /// Reads "AdvanceNoticeInDays" and caches the first successful parse.
            /// </summary>
            public int AdvanceNoticeDurationBeforeBookingStartInDays =>
                GetValueAsInt("AdvanceNoticeInDays",
                    _advanceNoticeDurationBeforeBookingInDays, SettingsList, out int value)
                    ? (_advanceNoticeDurationBeforeBookingInDays = value).Value
                    : value;

            /// <summary>
            /// Prefixed key; a bare "DaysToBlockAboutToExpiryVehicleLicenseDays" entry would not
            /// match.
            /// </summary>
            public int DurationToBlockBookingBeforeVehicleLicenseExpiryInDays =>
                GetValueAsInt("Booking:DaysToBlockAboutToExpiryVehicleLicenseDays",
                    _durationToBlockBookingBeforeVehicleLicenseExpiryInDays, SettingsList, out int value)
                    ? (_durationToBlockBookingBeforeVehicleLicenseExpiryInDays = value).Value
                    : value;

            /// <summary>
            /// Separate cache from
            /// IdentityConfigurations.GraceDurationAfterVehicleLicenseExpiryInMonths, so the two
            /// can return different numbers.
            /// </summary>
            public int GraceDurationAfterVehicleLicenseExpiryInMonths =>
                GetValueAsInt("LicenseExpiryGracePeriodInMonths",
                    _graceDurationAfterVehicleLicenseExpiryInMonths, SettingsList, out int value)
                    ? (_graceDurationAfterVehicleLicenseExpiryInMonths = value).Value
                    : value;

            /// <summary>
            /// Matched against the literal exactly as written, separate from the Identity key
            /// constant.
            /// </summary>
            public int DurationBeforeLicenseExpiryForNotificationInDays =>
                GetValueAsInt("DaysBeforeNotifyingLisenceExpirey",
                    _durationBeforeLicenseExpiryForNotificationInDays, SettingsList, out int value)
                    ? (_durationBeforeLicenseExpiryForNotificationInDays = value).Value
                    : value;

            /// <summary>
            /// Reads and caches whole days; a missing key gives 0.
            /// </summary>
            public int DurationBeforePickupToExpireAcceptedRequestInDays =>
                GetValueAsInt("DaysBeforePickupToExpireAcceptedBooking",
                    _durationBeforePickupToExpireAcceptedRequestInDays, SettingsList, out int value)
                    ? (_durationBeforePickupToExpireAcceptedRequestInDays = value).Value
                    : value;

            /// <summary>
            /// Separate from PaymentConfigurations.DailyKiloMeterLimit, which uses a key constant
            /// and its own cache.
            /// </summary>
            public int DailyKiloMetersLimit =>
                GetValueAsInt("DailyKiloMetersLimit", _dailyKiloMetersLimit, SettingsList, out int value)
                    ? (_dailyKiloMetersLimit = value).Value
                    : value;

            /// <summary>
            /// The discounts are parsed as doubles in the current culture. No range check is
            /// applied, so the caller decides whether 0.1 or 10 means ten percent.
            /// </summary>
            public double OwnerWeeklyDiscount =>
                GetValueAsDouble("OwnerWeeklyDiscount", _ownerWeeklyDiscount, SettingsList, out double value)
                    ? (_ownerWeeklyDiscount = value).Value
                    : value;

            /// <summary>
            /// Example: under en-US culture "0.1" gives 0.1 and is cached; a missing key gives 0.0
            /// uncached.
            /// </summary>
            public double OwnerFortnightlyDiscount =>
                GetValueAsDouble("OwnerFortnightlyDiscount", _ownerFortnightlyDiscount, SettingsList, out double value)
                    ? (_ownerFortnightlyDiscount = value).Value
                    : value;

            /// <summary>
            /// The three owner discounts are independent keys with no ordering check between them.
            /// </summary>
            public double OwnerMonthlyDiscount =>
                GetValueAsDouble("OwnerMonthlyDiscount", _ownerMonthlyDiscount, SettingsList, out double value)
                    ? (_ownerMonthlyDiscount = value).Value
                    : value;

            /// <summary>
            /// Integer rate: "150" works, "150.5" fails and yields 0 uncached.
            /// </summary>
            public int StandardInsuranceMinimumDailyRate =>
                GetValueAsInt("StandardInsuranceMinimumDailyRate", _standardInsuranceMinimumDailyRate, SettingsList,
                    out int value)
                    ? (_standardInsuranceMinimumDailyRate = value).Value
                    : value;

            /// <summary>
            /// Read apart from the standard rate; nothing compares the two.
            /// </summary>
            public int PremiumInsuranceMinimumDailyRate =>
                GetValueAsInt("PremiumInsuranceMinimumDailyRate", _premiumInsuranceMinimumDailyRate, SettingsList,
                    out int value)
                    ? (_premiumInsuranceMinimumDailyRate = value).Value
                    : value;

            /// <summary>
            /// The minimum and maximum are read separately. Nothing here keeps the minimum at or
            /// below the maximum.
            /// </summary>
            public int CarDeliveryMinimumDistanceInKm =>
                GetValueAsInt("CarDeliveryMinimumDistanceInKM",
                    _carDeliveryMinimumDistanceInKm, SettingsList, out int value)
                    ? (_carDeliveryMinimumDistanceInKm = value).Value
                    : value;

            /// <summary>
            /// A missing maximum reads 0 while the minimum may still be set.
            /// </summary>
            public int CarDeliveryMaximumDistanceInKm =>
                GetValueAsInt("CarDeliveryMaximumDistanceInKM",
                    _carDeliveryMaximumDistanceInKm, SettingsList, out int value)
                    ? (_carDeliveryMaximumDistanceInKm = value).Value
                    : value;

            /// <summary>
            /// Comma-separated integers, with unparsable entries silently dropped. Example: "5,
            /// 10,x,20" gives [5, 10, 20]. int.TryParse tolerates the surrounding spaces, so no
            /// trim is needed.
            /// </summary>
            public int[] CarDeliveryDistancesExamples
            {
                get
                {
                    // Null means not built. Once built, even as empty, the array is cached and
                    // returned by reference.
                    if (_carDeliveryDistancesExamples != null)
                    {
                        // Returned by reference, so a caller that edits the array changes what
                        // later reads see.
                        return _carDeliveryDistancesExamples;
                    }

                    // The key is the singular "CarDeliveryDistancesExample". Null is passed as the
                    // cache because the array field does the caching.
                    if (!GetValueAsString("CarDeliveryDistancesExample", null, SettingsList, out string value))
                    {
                        // The shared empty array is not stored, so the lookup repeats on the next
                        // read.
                        return Array.Empty<int>();
                    }

                    // Entry order is kept and duplicates are not removed: "5,5" gives [5, 5].
                    _carDeliveryDistancesExamples = value
                        .Split(',', StringSplitOptions.RemoveEmptyEntries)
                        .Where(s => !String.IsNullOrWhiteSpace(s))
                        .Select(s =>
                        {
                            // A bad entry becomes null and is filtered out below, so one typo
                            // removes only that entry, not the whole list.
                            if (!int.TryParse(s, out int result))
                            {
                                return (int?) null;
                            }

                            return result;
                        })
                        .Where(parsed => parsed.HasValue)
                        .Select(nullValue => nullValue!.Value)
                        .ToArray();

                    return _carDeliveryDistancesExamples;
                }
            }

            /// <summary>
            /// Whole days; a missing key gives 0 uncached.
            /// </summary>
            public int FlexibleSearchRangeInDays =>
                GetValueAsInt("FlexibleSearchRangeInDays", _flexibleSearchRangeInDays, SettingsList, out int value)
                    ? (_flexibleSearchRangeInDays = value).Value
                    : value;

            /// <summary>
            /// The assignment's result is the string just stored, so the cache fills and the value
            /// is returned in one expression.
            /// </summary>
            public string ContactUsPhoneNumber =>
                GetValueAsString("DalberexTeamContactNumber", _contactUsNumber, SettingsList, out string value)
                    ? _contactUsNumber = value
                    : value;

            /// <summary>
            /// Reads the generic key "RequestLimit"; any entry in the Vehicle list with exactly
            /// that key supplies the value.
            /// </summary>
            public int SimilarCarsRequestLimit =>
                GetValueAsInt("RequestLimit", _similarCarsRequestLimit, SettingsList, out int value)
                    ? (_similarCarsRequestLimit = value).Value
                    : value;

            /// <summary>
            /// Reads "PriceRange" as an int, so a fractional range fails and gives 0.
            /// </summary>
            public int SimilarCarsPriceRange =>
                GetValueAsInt("PriceRange", _similarCarsPriceRange, SettingsList, out int value)
                    ? (_similarCarsPriceRange = value).Value
                    : value;


            /// <summary>
            /// Reads "YearMinRange", cached after the first successful parse.
            /// </summary>
            public int SimilarCarsYearMinRange =>
                GetValueAsInt("YearMinRange", _similarCarsYearMinRange, SettingsList, out int value)
                    ? (_similarCarsYearMinRange = value).Value
                    : value;


            /// <summary>
            /// Comma-separated numbers parsed with the current culture. Example: "500,1000,2500"
            /// gives [500, 1000, 2500]. In a culture that uses comma as the decimal mark, splitting
            /// on comma still happens first, so "1,5" gives [1, 5], not 1.5.
            /// </summary>
            public double[] EarningGoals
            {
                get
                {
                    // An empty array counts as built and is kept, same as the other list
                    // properties.
                    if (_earningGoals != null)
                    {
                        // Returned by reference, like the other cached arrays.
                        return _earningGoals;
                    }

                    // The key literal is "EarningGoalsKey" and must match exactly.
                    if (!GetValueAsString("EarningGoalsKey", null, SettingsList, out string value))
                    {
                        // Not cached, so a list set later is still picked up by the next read.
                        return Array.Empty<double>();
                    }

                    // Entries keep their order; nothing sorts the goals or removes duplicates.
                    _earningGoals = value
                        .Split(',', StringSplitOptions.RemoveEmptyEntries)
                        .Where(s => !String.IsNullOrWhiteSpace(s))
                        .Select(s =>
                        {
                            // Entries that fail to parse are dropped instead of failing the whole
                            // list.
                            if (!double.TryParse(s, out double result))
                            {
                                return (double?) null;
                            }

                            return result;
                        })
                        .Where(parsed => parsed.HasValue)
                        .Select(nullValue => nullValue!.Value)
                        .ToArray();

                    return _earningGoals;
                }
            }

            /// <summary>
            /// Reads "PickupRestrictionHours"; a missing key gives 0 uncached.
            /// </summary>
            public int DurationToBlockPickUpBeforeStartTimeInHours =>
                GetValueAsInt("PickupRestrictionHours",
                    _durationToBlockPickUpBeforeStartTimeInHours, SettingsList, out int value)
                    ? (_durationToBlockPickUpBeforeStartTimeInHours = value).Value
                    : value;

            /// <summary>
            /// Reads "MaximumDaysLimitinBooking". With EnableShortTripBonus and
            /// ShortTipBonusInPercentage it forms three independent keys that are never checked
            /// against each other.
            /// </summary>
            public int UpperBoundDurationForShortTripsInDays =>
                GetValueAsInt("MaximumDaysLimitinBooking",
                    _upperBoundDurationForShortTripsInDays, SettingsList, out int value)
                    ? (_upperBoundDurationForShortTripsInDays = value).Value
                    : value;

            /// <summary>
            /// Read as a flag (true/false or 1/0) even though the key name reads like a day limit;
            /// the key is matched exactly as written.
            /// </summary>
            public bool EnableShortTripBonus =>
                GetValueAsBool("DaysLimitinBooking", _enableShortTripBonus, SettingsList, out bool value)
                    ? (_enableShortTripBonus = value).Value
                    : value;

            /// <summary>
            /// A missing or unparsable key reads 0.0 uncached; the value is not clamped to any
            /// range.
            /// </summary>
            public double ShortTipBonusInPercentage =>
                GetValueAsDouble("BoostDaysLimitinBooking",
                    _shortTipBonusInPercentage, SettingsList, out double value)
                    ? (_shortTipBonusInPercentage = value).Value
                    : value;

            /// <summary>
            /// Returns 0 when the key is absent or unparsable. A caller comparing the cart size
            /// against it then treats any cart as meeting the minimum.
            /// </summary>
            public int MinimumNumberOfBookingItemsInCartForCheckout =>
                GetValueAsInt("BookingCartMinimumItems",
                    _bookingCartMinimumItems, SettingsList, out int value)
                    ? (_bookingCartMinimumItems = value).Value
                    : value;
        }
    }
}
