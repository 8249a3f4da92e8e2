/*
 * Sets one CultureInfo on every resource class, in the app and in its modules, so all localized
 * strings come out in the same language. The constructor subscribes to the culture manager's
 * change event, and each event reapplies the manager's current culture without saving it. Direct
 * calls with fromUser left true also store the culture name in preferences.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Resources;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Messaging.Resources;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Resources;
using Dalberex.Resources.TermsResources;
using System;
using System.Globalization;
using AppRes = Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Utilities
{
    public sealed class AppCulture : IAppCulture, IDisposable
    {
        private readonly ICultureManager _cultureManager;

        public AppCulture(ICultureManager cultureManager)
        {
            _cultureManager = cultureManager;
            // The event keeps a reference to this instance for as long as the manager lives, so
            // Dispose must remove it.
            _cultureManager.CultureChanged += CultureManager_CultureChanged;
        }

        private void CultureManager_CultureChanged(object sender, EventArgs e)
        {
            // Passing false stops a change that came from the manager from being written back to
            // preferences.
            SetAppCulture(_cultureManager.CurrentCulture, false);
        }

        public void SetAppCulture(CultureInfo culture, bool fromUser = true)
        {
            Dalberex.Resources.AppResource.Culture = culture;
            DryversSupplemental.Culture = culture;
            InsurancePolicy.Culture = culture;
            OwnersSupplementalTerms.Culture = culture;
            PrivacyPolicy.Culture = culture;
            TermsAndConditions.Culture = culture;
            AppRes.Culture = culture;
            Dalberex.Modules.Identity.Resources.AppResource.Culture = culture;
            Dalberex.Modules.Messaging.Resources.AppResource.Culture = culture;
            Dalberex.Modules.Payment.Resources.AppResource.Culture = culture;
            Dalberex.Modules.Vehicle.Resources.AppResource.Culture = culture;
            Dalberex.Common.Resources.AppResource.Culture = culture;

            // Only changes made by the user are saved under "AppCulture"; the culture's Name is
            // what gets stored.
            if (fromUser)
            {
                Xamarin.Essentials.Preferences.Set("AppCulture", culture.Name);
            }
        }

        public void Dispose()
        {
            _cultureManager.CultureChanged -= CultureManager_CultureChanged;
        }
    }
}
