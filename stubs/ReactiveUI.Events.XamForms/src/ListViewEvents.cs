// Stand-in for ReactiveUI.Events.XamForms: ListView events as observables.
using System;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace ReactiveUI.Events.XamForms
{
    public class ListViewEvents
    {
        private readonly ListView _data;

        public ListViewEvents(ListView data)
        {
            _data = data;
        }

        public IObservable<ItemTappedEventArgs> ItemTapped => Observable.FromEvent<EventHandler<ItemTappedEventArgs>, ItemTappedEventArgs>(
            handler => (sender, e) => handler(e),
            handler => _data.ItemTapped += handler,
            handler => _data.ItemTapped -= handler);

        public IObservable<SelectedItemChangedEventArgs> ItemSelected => Observable.FromEvent<EventHandler<SelectedItemChangedEventArgs>, SelectedItemChangedEventArgs>(
            handler => (sender, e) => handler(e),
            handler => _data.ItemSelected += handler,
            handler => _data.ItemSelected -= handler);

        public IObservable<EventArgs> Refreshing => Observable.FromEvent<EventHandler, EventArgs>(
            handler => (sender, e) => handler(e),
            handler => _data.Refreshing += handler,
            handler => _data.Refreshing -= handler);
    }
}
