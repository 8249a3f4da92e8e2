/*
 * Shows one FAQ topic passed in as a navigation parameter; when a question index is chosen, the
 * command opens the question page with that question and the topic's title.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.ViewModels.Faq
{
    public sealed class FaqTopicPageViewModel : PageViewModel
    {
        private Topic _topic;
        /// <summary>
        /// -1 means no question is selected.
        /// </summary>
        private int _selectedQuestion = -1;

        public FaqTopicPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        public Topic Topic
        {
            get => _topic;
            set => SetProperty(ref _topic, value);
        }

        public int SelectedQuestion
        {
            get => _selectedQuestion;
            set => SetProperty(ref _selectedQuestion, value);
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand SelectedQuestionCommand => new DelegateCommand(async () =>
        {
            // Does nothing for a missing topic or question list, or for an index outside it, e.g.
            // index 5 with 5 questions.
            if (Topic?.Questions == null || SelectedQuestion < 0 || SelectedQuestion >= Topic.Questions.Count)
            {
                return;
            }

            await NavigationService.NavigateAsync("Dalberex_FaqQuestion", new NavigationParameters
            {
                { "Question", Topic.Questions[SelectedQuestion] },
                { "TopicTitle", Topic.Title }
            });
        });

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // The selection resets on every navigation, even when no Topic parameter arrives, so
            // the list starts with no question selected.
            SelectedQuestion = -1;
            if (parameters.TryGetValue("Topic", out Topic topic))
            {
                Topic = topic;
            }

            return Task.CompletedTask;
        }
    }
}
