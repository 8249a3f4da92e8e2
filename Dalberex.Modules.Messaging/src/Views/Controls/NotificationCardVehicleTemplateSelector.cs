/*
 * Holds the three vehicle-card templates that NotificationCard reads directly by property; when
 * this is used as a selector, OnSelectTemplate returns ServiceFinished for every item.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Messaging.Views.Controls
{
    public class NotificationCardVehicleTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PaymentActionRequired { get; set; } = null!;

        public DataTemplate PaymentFailed { get; set; } = null!;

        public DataTemplate ServiceFinished { get; set; } = null!;

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) => ServiceFinished;
    }
}
