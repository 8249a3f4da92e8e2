/*
 * Renders one notification as a card and chooses its template in code each time the Notification
 * property changes. Vehicle notifications are shown in ContentPresenter, with a template picked by
 * content type. Location notifications clear ContentPresenter and are shown in
 * MainContentPresenter instead. Both selectors are fetched from the card's Resources using their
 * type names as keys, so the markup has to define them under exactly those keys.
 */
using Core.FE.XAM.Pages;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Messaging.Enums;
using Dalberex.Modules.Messaging.Models.Notifications;
using Dalberex.Modules.Messaging.Models.Observables;
using Dalberex.Modules.Messaging.ViewModels;
using Splat;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Messaging.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class NotificationCard : Grid
    {
        /// <summary>
        /// The propertyChanged callback runs OnNotificationChanged after each change of value,
        /// including the first value a binding supplies.
        /// </summary>
        public static readonly BindableProperty NotificationProperty =
            BindableProperty.Create(
                nameof(Notification),
                typeof(MyNotification),
                typeof(NotificationCard),
                propertyChanged: OnNotificationChanged);

        public MyNotification? Notification
        {
            get => (MyNotification?)GetValue(NotificationProperty);
            set => SetValue(NotificationProperty, value);
        }

        public NotificationCard()
        {
            InitializeComponent();

            // The view model is resolved through Splat's locator once, at construction, so the
            // estimate-price button's visibility is fixed for the card's lifetime and does not
            // follow later feature changes.
            IApplicationStateViewModel applicationVM = Locator.Current.GetService<IApplicationStateViewModel>();
            this.EstimatePriceButton.IsVisible = applicationVM.IsFeatureVisible(CustomizableFeatures.FeAndAccEstimatePrice);
        }

        /// <summary>
        /// A null value, or anything that is not a MyNotification, is ignored and leaves the
        /// previous template in place; a notification that is neither vehicle nor location is
        /// ignored too.
        /// </summary>
        private static void OnNotificationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is MyNotification notification)
            {
                if (notification.IsVehicle())
                {
                    NotificationCardVehicleTemplateSelector notificationCardVehicleTemplateSelector = (NotificationCardVehicleTemplateSelector)((NotificationCard)bindable).Resources[nameof(NotificationCardVehicleTemplateSelector)];

                    // Any content type other than these three gives a null ContentTemplate. The
                    // presenter's Content is then bound to this card's Notification, so the
                    // template receives the whole notification and not only its Content.
                    DataTemplate? currentItemTemplate = notification.Content switch
                    {
                        ServiceFinished => notificationCardVehicleTemplateSelector.ServiceFinished,
                        PaymentActionRequired => notificationCardVehicleTemplateSelector.PaymentActionRequired,
                        PaymentFailed => notificationCardVehicleTemplateSelector.PaymentFailed,
                        _ => null
                    };

                    ((NotificationCard)bindable).ContentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Notification), source: bindable));
                    ((NotificationCard)bindable).ContentPresenter.ContentTemplate = currentItemTemplate;
                }
                else if (notification.IsLocation())
                {
                    // The location branch unbinds and clears ContentPresenter and drops its
                    // template, so a card that earlier showed vehicle content does not keep it,
                    // and then binds MainContentPresenter to Notification.
                    LocationCardTemplateSelector locationCardTemplateSelector = (LocationCardTemplateSelector)((NotificationCard)bindable).Resources[nameof(LocationCardTemplateSelector)];

                    // Unmatched content falls back to Ended instead of null, unlike the vehicle
                    // switch.
                    DataTemplate currentItemTemplate = notification.Content switch
                    {
                        RepeatAprovementContent  => locationCardTemplateSelector.Repeat123,
                        FirstAproveContent  => locationCardTemplateSelector.FirstCheck123,
                        Intro => locationCardTemplateSelector.Intro,
                        _ => locationCardTemplateSelector.Ended
                    };
                    ((NotificationCard)bindable).ContentPresenter.RemoveBinding(ContentPresenter.ContentProperty);
                    ((NotificationCard)bindable).ContentPresenter.ClearValue(ContentPresenter.ContentProperty);
                    ((NotificationCard)bindable).ContentPresenter.ContentTemplate = null;
                    ((NotificationCard)bindable).MainContentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Notification), source: bindable));
                    ((NotificationCard)bindable).MainContentPresenter.ContentTemplate = currentItemTemplate;
                }
            }
        }
    }
}
