/*
 * Owns the app culture. At construction it builds the supported cultures from the Language
 * descriptions, restores the culture saved in preferences or falls back to the device UI language,
 * and applies it. Applying sets the thread default and current cultures, the resource culture and
 * the main page's flow direction. The CurrentCulture setter additionally saves the culture name
 * and raises CultureChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using EnumsNET;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Core.FE.XAM.Managers
{
    public sealed class CultureManager : ICultureManager
    {
        private const string CulturePreferenceKey = "AppCulture";

        private CultureInfo _currentCulture;
        private string _currentCountryIso2;

        public CultureManager()
        {
            SupportedCultures = SupportedLanguages.Select(language => new CultureInfo(language.AsString(EnumFormat.Description))).ToList();
            string stored = Preferences.Get(CulturePreferenceKey, null);
            // The stored value may be a full name or a two-letter code; next comes the device
            // language; failing both, the last supported culture, which is English with the
            // current list.
            CultureInfo initial = SupportedCultures.FirstOrDefault(culture => culture.Name == stored || culture.TwoLetterISOLanguageName == stored)
                                  ?? SupportedCultures.FirstOrDefault(culture => culture.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                                  ?? SupportedCultures.Last();
            // The constructor applies the culture without saving it or raising CultureChanged.
            Apply(initial);
        }

        public event EventHandler CultureChanged;

        public IEnumerable<CultureInfo> SupportedCultures { get; }

        public IEnumerable<Language> SupportedLanguages { get; } = new[] { Language.Arabic, Language.English };

        /// <summary>
        /// Matches by two-letter code; an unmatched culture gives default(Language), which is
        /// Arabic.
        /// </summary>
        public Language CurrentLanguage => SupportedLanguages.FirstOrDefault(language => language.AsString(EnumFormat.Description) == _currentCulture.TwoLetterISOLanguageName);

        public string CurrentCountryIso2
        {
            get => _currentCountryIso2 ?? SafeRegion();
            set => _currentCountryIso2 = value;
        }

        public CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                // Null and the current culture are ignored, so a no-op set fires no event.
                if (value == null || Equals(value, _currentCulture))
                {
                    return;
                }

                Apply(value);
                Preferences.Set(CulturePreferenceKey, value.Name);
                CultureChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void Apply(CultureInfo culture)
        {
            _currentCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            Resources.AppResource.Culture = culture;
            // Only the main page's FlowDirection is set; when MainPage is null, no direction is
            // changed.
            if (Application.Current?.MainPage is Page page)
            {
                page.FlowDirection = culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
        }

        private static string SafeRegion()
        {
            try
            {
                // Any ArgumentException from reading the current region is turned into null.
                return RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
