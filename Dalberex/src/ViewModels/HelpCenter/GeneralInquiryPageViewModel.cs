/*
 * Loads a help-center FAQ from a JSON resource embedded in the app assembly and exposes the entry
 * that fits the user's role, along with commands that open a message form or a topic detail page.
 * On a new navigation, OnNavigation reads the user settings, picks the Arabic or default resource
 * by the current culture's text direction, deserializes it into a list of Faq, and stores the
 * first or last entry in CarOwner. SelectedTopicIndex, set by the view, and CarOwner together
 * decide which topic ExecuteSelectedTopicCommand passes on. The two inquiry commands write a
 * category code into the shared StateManager singleton and then navigate to the same message page.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Constants;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.HelpCenter;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Models;
using EnumsNET;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Dalberex.ViewModels.HelpCenter
{
    public sealed class GeneralInquiryPageViewModel : PageViewModel
    {
        /* Fields */
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICultureManager _cultureManager;

        /// <summary>
        /// False for the Guest and GuestOwner roles, true for every other role; recomputed only on
        /// a new navigation.
        /// </summary>
        private bool _isNotGuest;

        /* Properties */

        public bool IsNotGuest
        {
            get => _isNotGuest;
            set => SetProperty(ref _isNotGuest, value);
        }

        private Faq _carOwner;
        public Faq CarOwner
        {
            get => _carOwner;
            set => SetProperty(ref _carOwner, value);
        }

        private int _selectedTopicIndex;
        public int SelectedTopicIndex
        {
            get => _selectedTopicIndex;
            set => SetProperty(ref _selectedTopicIndex, value);
        }

        /* Commands */
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// Each read of these command properties creates a new command instance.
        /// </summary>
        public DelegateCommand SelectedTopicCommand => new DelegateCommand(ExecuteSelectedTopicCommand);

        public DelegateCommand GeneralInquiryCommand => new DelegateCommand(async () =>
        {
            // The stored value is the enum's Description text, written before navigation so it is
            // already in the state store when the message page opens.
            Singleton<StateManager>.Instance.SetItem(StateConstants.HelpCenter.CategoryCode, HelpCenterEnum.ContactDalberexMe.AsString(EnumFormat.Description));
            await NavigationService.NavigateAsync(NavigationConstants.Vehicle_MessageUs);
        });

        public DelegateCommand SpecificGeneralInquiryCommand => new DelegateCommand(async () =>
        {
            // Same target page as GeneralInquiryCommand; only the stored category differs, General
            // instead of ContactDalberexMe.
            Singleton<StateManager>.Instance.SetItem(StateConstants.HelpCenter.CategoryCode, HelpCenterEnum.General.AsString(EnumFormat.Description));
            await NavigationService.NavigateAsync(NavigationConstants.Vehicle_MessageUs);
        });

        public GeneralInquiryPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager, ICultureManager cultureManager) : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
            _cultureManager = cultureManager;
        }

        public override async Task OnNavigation(INavigationParameters parameters, Prism.Navigation.NavigationMode mode)
        {
            ShowLoading();

            // The FAQ is loaded only when mode is New, so returning to this page keeps the
            // CarOwner loaded earlier.
            if (mode is Prism.Navigation.NavigationMode.New)
            {
                var userSettings = await _userSettingsManager.GetSettings();

                IsNotGuest = userSettings.UserRole is not UserRole.Guest and not UserRole.GuestOwner;

                var assembly = typeof(Views.HelpCenter.GeneralInquiryPage).GetTypeInfo().Assembly;

                // Any right-to-left culture selects the Arabic file, and every other culture
                // selects the default file.
                var stream = assembly.GetManifestResourceStream(_cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "Dalberex.FAQFile.help_center_faq_ar.json" : "Dalberex.FAQFile.help_center_faq.json");
                using (var reader = new StreamReader(stream))
                {
                    string content = reader.ReadToEnd();
                    List<Faq> faqs = JsonConvert.DeserializeObject<List<Faq>>(content);
                    // A null or empty result leaves CarOwner unchanged.
                    if (faqs != null && faqs.Count > 0)
                    {
                        // Entries are picked by position: CarOwner and GuestOwner take the first
                        // Faq, Driver and Guest take the last, and any other role leaves CarOwner
                        // unchanged. With a one-entry list, both groups get the same Faq.
                        switch (userSettings.UserRole)
                        {
                            case UserRole.CarOwner:
                            case UserRole.GuestOwner:
                                CarOwner = faqs.FirstOrDefault();
                                break;

                            case UserRole.Driver:
                            case UserRole.Guest:
                                CarOwner = faqs.LastOrDefault();
                                break;
                        }
                    }
                }
            }

            HideLoading();
        }

        private async void ExecuteSelectedTopicCommand()
        {
            // The bounds check makes an out-of-range index do nothing. For example, index 3 with
            // three topics, or -1, skips navigation.
            if (CarOwner?.Topics != null && SelectedTopicIndex >= 0 && SelectedTopicIndex < CarOwner.Topics.Count)
                await NavigationService.NavigateAsync("Dalberex_SpecificGeneralInquiry", new NavigationParameters { { "Topic", CarOwner.Topics[SelectedTopicIndex] } });
        }
    }
}
