/*
 * Takes a page title and a web address from navigation parameters and exposes the address through
 * a bindable Url property for a view to load. At construction the busy state is given a one-value
 * observable of true instead of a running-commands stream. When an address arrives, a random query
 * value is appended, so the same document gets a different address on each visit.
 */
using System;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Prism.Navigation;
using ReactiveUI;

namespace Dalberex.ViewModels
{
    public sealed class StaticHtmlViewerPageViewModel : ReactivePageViewModel
    {
        private string _url;

        public string Url
        {
            get => _url;
            set => this.RaiseAndSetIfChanged(ref _url, value);
        }

        public StaticHtmlViewerPageViewModel(INavigationService navigationService,
                                             ICultureManager cultureManager)
            : base(navigationService, cultureManager)
        {
            SetIsBusyFromIsNoCommandsExecutingObservable(Observable.Return(true));
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Title changes only when the caller supplies it; otherwise whatever the base
            // initialization left stays.
            if (parameters.TryGetValue(nameof(Title), out string title))
            {
                Title = title;
            }

            if (parameters.TryGetValue(nameof(Url), out string url))
            {
                var random = new Random();

                // To address Android caching, an extra query parameter is attached to the URL with a random value (https://visualstudiomagazine.com/articles/2019/12/05/mobile-webviews.aspx#:~:text=And%20there%20are%20problems%20with,a%20bug%20that%20never%20goes%20away.)
                double randomValue = random.NextDouble();
                Url = $"{url}?q={randomValue}";
            }
        }
    }
}
