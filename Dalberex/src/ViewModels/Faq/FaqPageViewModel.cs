/*
 * Loads the FAQ from an embedded JSON file chosen by the culture's text direction, keeps the owner
 * or driver part according to the user's role, and exposes its topics. Setting SelectedTopicIndex
 * and running SelectedTopicCommand opens the topic page with that Topic as a parameter. The
 * selection is cleared on every navigation, but the topics are loaded only on a New navigation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.ViewModels.Faq
{
    public sealed class FaqPageViewModel : PageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICultureManager _cultureManager;
        private IList<Topic> _allTopics;
        private int _selectedTopicIndex = -1;

        public FaqPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager, ICultureManager cultureManager) : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
            _cultureManager = cultureManager;
        }

        public IList<Topic> AllTopics
        {
            get => _allTopics;
            set => SetProperty(ref _allTopics, value);
        }

        public int SelectedTopicIndex
        {
            get => _selectedTopicIndex;
            set => SetProperty(ref _selectedTopicIndex, value);
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand SelectedTopicCommand => new DelegateCommand(async () =>
        {
            // Does nothing when no topics are loaded or the index is out of range, e.g. index 3
            // with 3 topics.
            if (AllTopics == null || SelectedTopicIndex < 0 || SelectedTopicIndex >= AllTopics.Count)
            {
                return;
            }

            await NavigationService.NavigateAsync("Dalberex_FaqTopic", new NavigationParameters { { "Topic", AllTopics[SelectedTopicIndex] } });
        });

        public DelegateCommand OpenContactUsCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_HelpCenter");

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            SelectedTopicIndex = -1;
            // Back navigation and other modes keep the topics already loaded; only a new
            // navigation reads the file again.
            if (mode != NavigationMode.New)
            {
                return;
            }

            var userSettings = await _userSettingsManager.GetSettings();
            var faqs = ReadFaqs();
            // Car owners get the first Faq in the file and every other role gets the last; an
            // empty list leaves AllTopics null.
            AllTopics = (userSettings.UserRole == UserRole.CarOwner ? faqs.FirstOrDefault() : faqs.LastOrDefault())?.Topics;
        }

        private List<HelpCenter.Faq> ReadFaqs()
        {
            // Right-to-left cultures get the Arabic file. These are manifest resource names, so a
            // resource missing under exactly this name gives a null stream, and StreamReader
            // throws.
            var name = _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "Dalberex.FAQFile.help_center_faq_ar.json" : "Dalberex.FAQFile.help_center_faq.json";
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream(name)))
            {
                // A JSON literal null deserializes to null and is replaced with an empty list.
                return JsonConvert.DeserializeObject<List<HelpCenter.Faq>>(reader.ReadToEnd()) ?? new List<HelpCenter.Faq>();
            }
        }
    }
}
