// Stand-in for ReactiveUI.Events.XamForms: Events() on the Xamarin.Forms types the views observe.
using ReactiveUI.Events.XamForms;

namespace Xamarin.Forms
{
    public static class EventExtensions
    {
        public static ListViewEvents Events(this ListView item)
        {
            return new ListViewEvents(item);
        }

        public static PageEvents Events(this Page item)
        {
            return new PageEvents(item);
        }
    }
}
