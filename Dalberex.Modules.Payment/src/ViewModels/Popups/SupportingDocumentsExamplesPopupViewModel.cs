/*
 * Popup that lists example supporting documents in three groups: personal, working and
 * governmental. Initialize fills each group from localized resource strings and records whether
 * the current culture reads right to left. The [Reactive] properties raise change notifications,
 * so these assignments reach the bound view.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;

namespace Dalberex.Modules.Payment.ViewModels.Popups
{
    internal sealed class SupportingDocumentsExamplesPopupViewModel : ReactivePageViewModel
    {
        [Reactive] public List<string> PersonalDocuments { get; set; }

        [Reactive] public List<string> WorkingDocuments { get; set; }

        [Reactive] public List<string> GovernmentalDocuments { get; set; }

        [Reactive] public bool IsRightToLeft { get; set; }

        public SupportingDocumentsExamplesPopupViewModel(INavigationService navigationService, ICultureManager cultureManager) : base(navigationService, cultureManager)
        {
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        /// <summary>
        /// The lists are null until this runs. They are rebuilt from the resources on each call, so
        /// they follow the culture active at that moment.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            PersonalDocuments = new List<string>
            {
                Resources.AppResource.propertyLeaseText,
                Resources.AppResource.utilityBillText,
                Resources.AppResource.bankStatementText,
                Resources.AppResource.clubCardText
            };

            WorkingDocuments = new List<string>
            {
                Resources.AppResource.hrLetterText,
                Resources.AppResource.taxCardText,
                Resources.AppResource.unionCardText,
                Resources.AppResource.universityCardText,
                Resources.AppResource.commercialRegistryText
            };

            GovernmentalDocuments = new List<string>
            {
                Resources.AppResource.armyCertificateText,
                Resources.AppResource.criminalRecordText,
                Resources.AppResource.visaOrResidencyText
            };

            // Taken from CultureManager's current culture rather than from the resource strings.
            // An Arabic culture, for example, gives true.
            IsRightToLeft = CultureManager.CurrentCulture.TextInfo.IsRightToLeft;
        }
    }
}
