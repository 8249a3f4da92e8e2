/*
 * Shows one FAQ question and its topic title, both taken from navigation parameters, and can open
 * the question's Label as a link.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace Dalberex.ViewModels.Faq
{
    public sealed class FaqQuestionPageViewModel : PageViewModel
    {
        private string _topicTitle;
        private Question _question;

        public FaqQuestionPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        public string TopicTitle
        {
            get => _topicTitle;
            set => SetProperty(ref _topicTitle, value);
        }

        public Question Question
        {
            get => _question;
            set => SetProperty(ref _question, value);
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand OpenLinkCommand => new DelegateCommand(async () =>
        {
            // Only a Label that parses as an absolute URI is launched; a null Question or Label,
            // or plain or relative text, does nothing.
            if (Uri.TryCreate(Question?.Label, UriKind.Absolute, out var uri))
            {
                await Launcher.OpenAsync(uri);
            }
        });

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // A missing parameter leaves the previous value in place rather than clearing it.
            if (parameters.TryGetValue("Question", out Question question))
            {
                Question = question;
            }

            if (parameters.TryGetValue("TopicTitle", out string topicTitle))
            {
                TopicTitle = topicTitle;
            }

            // Nothing here is awaited, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
