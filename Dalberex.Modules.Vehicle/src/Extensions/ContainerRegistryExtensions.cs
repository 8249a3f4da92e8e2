/*
 * Registers the vehicle module's service and cart-manager implementations with the Prism
 * container. RegisterVehicleServices and RegisterNonBackgroundVehicleServices register the same
 * seven interface-to-class pairs as singletons. Both do so only when Settings.Vehicle.EnableMock
 * is false; with mocking on, neither method adds anything, so these interfaces get no registration
 * from this class.
 */
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Ioc;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class ContainerRegistryExtensions
{
    public static void RegisterVehicleServices(this IContainerRegistry containerRegistry)
    {
        // A singleton registration makes the container hand out one shared instance per interface.
        // CartManager takes IBookingCartService in its constructor, and this same block registers
        // that service.
        if (Common.Settings.Settings.Vehicle.EnableMock == false)
        {
            containerRegistry.RegisterSingleton<IVehicleService, VehicleService>();
            containerRegistry.RegisterSingleton<IBookingCartService, BookingCartService>();
            containerRegistry.RegisterSingleton<IBookingService, BookingService>();
            containerRegistry.RegisterSingleton<ITripService, TripService>();
            containerRegistry.RegisterSingleton<IAccidentService, AccidentService>();
            containerRegistry.RegisterSingleton<IPaymentService, PaymentService>();
            containerRegistry.RegisterSingleton<ICartManager, CartManager>();
        }
    }

    public static void RegisterNonBackgroundVehicleServices(this IContainerRegistry containerRegistry)
    {
        // Makes the same seven registrations as RegisterVehicleServices, under the same mock
        // check.
        if (Common.Settings.Settings.Vehicle.EnableMock == false)
        {
            containerRegistry.RegisterSingleton<IVehicleService, VehicleService>();
            containerRegistry.RegisterSingleton<IBookingCartService, BookingCartService>();
            containerRegistry.RegisterSingleton<IBookingService, BookingService>();
            containerRegistry.RegisterSingleton<ITripService, TripService>();
            containerRegistry.RegisterSingleton<IAccidentService, AccidentService>();
            containerRegistry.RegisterSingleton<IPaymentService, PaymentService>();
            containerRegistry.RegisterSingleton<ICartManager, CartManager>();
        }
    }

    public static void RegisterBackgroundVehicleServices(this IContainerRegistry containerRegistry)
    {
    }
}
