/*
 * Holds four location-card templates that NotificationCard reads directly by property; when this
 * is used as a selector, OnSelectTemplate returns Ended for every item.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Messaging.Views.Controls
{
    public class LocationCardTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Intro { get; set; } = null!;
        public DataTemplate FirstCheck123 { get; set; } = null!;
        public DataTemplate Repeat123 { get; set; } = null!;
        public DataTemplate Ended { get; set; } = null!;

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => Ended;
    }
}
