/*
 * Handles the driver's in-trip contact and navigation actions, all keyed off the shared
 * TripDetails of the ongoing trip. The complaint command opens a modal for the trip, and the
 * location command builds an action sheet whose buttons open either an in-app map or a Waze link
 * in the browser. The messaging and calling commands hand the owner's or service center's phone
 * number to the platform browser or dialer. Errors go to the logging service resolved from the
 * Prism container; messaging and owner calling then rethrow, while the others swallow the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Behaviors;
using Core.FE.XAM.Events;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Interfaces.Behaviors;
using Core.FE.XAM.Interfaces.Services.Config;
using Core.FE.XAM.Interfaces.Services.Loading;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Interfaces.Services;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services;
using Dalberex.Common.ViewModels.Pages;
using Dalberex.Modules.Identity.Extensions;
using Dalberex.Modules.Identity.Interfaces;
using Dalberex.Modules.Identity.Managers;
using Dalberex.Modules.Vehicle.Constants;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Events;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Interfaces.Services;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.Views.Trips;
using Humanizer;
using Plugin.Geolocator.Abstractions;
using Prism.Ioc;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Essentials;
using IdentityResources = Dalberex.Modules.Identity.Resources.AppResource;
using CommonResources = Dalberex.Common.Resources.AppResource;


namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public sealed partial class OnGoingTripPageViewModel : ReactivePageViewModel
    {
        #region --------------------------------- Complaint Command ---------------------------------

        /// <summary>
        /// Opens a complaint modal tagged with the ongoing complaint type and the current trip's
        /// id. Navigation failures are logged and swallowed, so callers never see an exception from
        /// this command.
        /// </summary>
        public async Task OnGoingTripComplaintAsyncCommand()
        {
            try
            {
                var modal = new ComplainModalPage((int)ComplainType.Ongoing, TripDetails.Id);
                await RootNavigator.NavigateRootModalAsync(modal, modal.GetPageName(), false);
            }
            catch (Exception e)
            {
                ((ILoggingService)ContainerLocator.Container.Resolve(typeof(ILoggingService))).Exception(e);
            }
        }

        #endregion


        #region --------------------------------- Send Location Command ---------------------------------

        /// <summary>
        /// Builds a two-button action sheet for the trip's destination and shows it. Both button
        /// lambdas read TripDetails.Address when pressed rather than when the sheet is built, so
        /// they use whatever trip details are current at that moment.
        /// </summary>
        public async Task SendLocationCommand()
        {
            ActionSheetModalPage.ActionSheet options = new ActionSheetModalPage.ActionSheet
            {
                ActionButton = new List<ActionSheetModalPage.ActionButton>()
            };

            ActionSheetModalPage.ActionButton openGoogleMap = new ActionSheetModalPage.ActionButton
            {
                ButtonName = AppResource.openGoogleMaps,
                CloseOnExecute = true,
                Command = () =>
                {
                    // Creates a map modal with a single pin at the trip address. Latitude and
                    // Longitude are read through .Value, so a coordinate without a value throws
                    // when the button runs.
                    var modal = new MapModalPage(
                        new List<Xamarin.Forms.Maps.Pin>
                        {
                            new Xamarin.Forms.Maps.Pin
                            {
                                Address = TripDetails.Address.Details,
                                Position = new Xamarin.Forms.Maps.Position(
                                    TripDetails.Address.Gps.Latitude.Value,
                                    TripDetails.Address.Gps.Longitude.Value
                                )
                            }
                        });
                    // Tapping the background does not dismiss the map modal.
                    modal.CloseOnBackgroundClick = false;
                    return RootNavigator.NavigateRootModalAsync(modal, modal.GetPageName(), false);
                }
            };
            options.ActionButton.Add(openGoogleMap);

            // The coordinates are formatted with the en-US number format so the decimal separator
            // is always a dot. For example, a latitude of 30.0444 stays "30.0444" under a culture
            // that writes "30,0444", which keeps the comma free to act as the separator in the
            // "lat%2Clng" pair, since %2C is the URL-encoded comma.
            ActionSheetModalPage.ActionButton openWaze = new ActionSheetModalPage.ActionButton
            {
                ButtonName = AppResource.openWaze,
                CloseOnExecute = true,
                Command = () => Browser.OpenAsync(
                    $"https://www.waze.com/livemap/?to=ll.{TripDetails.Address.Gps.Latitude.Value.ToString(new CultureInfo("en-US", false).NumberFormat)}%2C{TripDetails.Address.Gps.Longitude.Value.ToString(new CultureInfo("en-US", false).NumberFormat)}&zoom=17",
                    BrowserLaunchMode.SystemPreferred)
            };
            options.ActionButton.Add(openWaze);

            // Shows the sheet with this view model as its owner. Both buttons set CloseOnExecute,
            // so the sheet closes after either one runs.
            await ViewService.ShowActionSheetAsync(this, options);
        }

        #endregion


        #region --------------------------------- Send Message Command ---------------------------------

        /// <summary>
        /// Opens a wa.me chat link built by putting "+20" in front of the owner's stored number, so
        /// that number must be stored without that prefix. Unlike the complaint command, failures
        /// here are logged and then rethrown to the caller.
        /// </summary>
        public async Task SendMessageCommand()
        {
            try
            {
                await Browser.OpenAsync($"https://wa.me/+20{TripDetails.OwnerPhoneNumber}",
                    BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                ((ILoggingService) ContainerLocator.Container.Resolve(typeof(ILoggingService))).Exception(ex);
                throw;
            }
        }

        #endregion
        
        #region --------------------------------- Call Driver Command ---------------------------------

        public async Task CallDriverCommand()
        {
            try
            {
                // PhoneDialer.Open is synchronous and nothing in this method is awaited. A
                // rethrown exception is therefore captured by the async method and surfaces
                // through the returned task.
                PhoneDialer.Open(TripDetails.OwnerPhoneNumber);
            }
            catch (Exception ex)
            {
                ((ILoggingService) ContainerLocator.Container.Resolve(typeof(ILoggingService))).Exception(ex);
                throw;
            }
        }

        #endregion

        #region --------------------------------- Call Service Center Command ---------------------------------

        /// <summary>
        /// Dials ServiceCenterPhoneNumber. Both catch branches log the exception and swallow it,
        /// including the FeatureNotSupportedException that Xamarin.Essentials raises when the
        /// device cannot place calls, so the caller never sees a failure.
        /// </summary>
        public async Task CallServiceCenterCommand()
        {
            try
            {
                PhoneDialer.Open(ServiceCenterPhoneNumber);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                ((ILoggingService) ContainerLocator.Container.Resolve(typeof(ILoggingService))).Exception(fbsEx);
            }
            catch (Exception ex)
            {
                ((ILoggingService) ContainerLocator.Container.Resolve(typeof(ILoggingService))).Exception(ex);
            }
        }

        #endregion
    }
}
