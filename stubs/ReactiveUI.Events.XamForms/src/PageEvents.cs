// Stand-in for ReactiveUI.Events.XamForms: Page events as observables.
using System;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace ReactiveUI.Events.XamForms
{
    public class PageEvents
    {
        private readonly Page _data;

        public PageEvents(Page data)
        {
            _data = data;
        }

        public IObservable<EventArgs> Appearing => Observable.FromEvent<EventHandler, EventArgs>(
            handler => (sender, e) => handler(e),
            handler => _data.Appearing += handler,
            handler => _data.Appearing -= handler);
    }
}
