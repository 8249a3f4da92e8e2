/*
 * Registers the payment, transactions and booking-events services in a Prism container as
 * singletons, so each interface resolves to one shared instance.
 */
using Dalberex.Modules.Payment.Services;
using Prism.Ioc;

namespace Dalberex.Modules.Payment.Extensions
{
    public static class ContainerRegistryExtensions
    {
        public static void RegisterNonBackgroundPaymentServices(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IPaymentService, PaymentService>();
            containerRegistry.RegisterSingleton<ITransactionsService, TransactionsService>();
            containerRegistry.RegisterSingleton<IBookingEventsService, BookingEventsService>();
        }
    }
}
