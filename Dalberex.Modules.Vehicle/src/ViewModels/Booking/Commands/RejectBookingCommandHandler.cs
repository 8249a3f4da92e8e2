/*
 * Handles submission of the rejection-reason page for an owner's booking. It first finds the
 * booking's vehicle among the owner's vehicles and stores its trip preferences and an AddVehicle
 * model in the shared StateManager. It then branches on the selected reason code: three codes open
 * a prompt suggesting the owner change availability, rental preferences or price, and "other"
 * rejects directly. The rejection itself is sent by SaveRejectReason, either called here or handed
 * to a follow-up page as its OnSubmitAction callback.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.Commands
{
    internal sealed class RejectBookingCommandHandler : BaseCommandHandler<RejectionReasonPageViewModel>
    {
        public RejectBookingCommandHandler(RejectionReasonPageViewModel context) : base(VehicleModule.ModuleName, nameof(RejectBookingCommandHandler), context)
        {
        }

        /// <summary>
        /// Opens a two-button dialog. The primary button rejects at once behind a loading
        /// indicator. The secondary opens the owner calendar for this vehicle, preset to the
        /// booking's start and end dates with the time of day dropped, and passes SaveRejectReason
        /// as the callback that page can run.
        /// </summary>
        async Task UpdateAvailability()
        {
            var onSubmitAction = new System.Func<bool, Task>(SaveRejectReason);
            NavigationParameters parameters = new NavigationParameters
            {
                {"From","Booking_RejectionReason"},
                {"VehicleCode", Context.SelectedBooking.VehicleSummary.Code },
                {"OnSubmitAction",  onSubmitAction},
                {"StartDate", Context.SelectedBooking.BookFrom.Date },
                {"EndDate", Context.SelectedBooking.BookTo.Date },
            };

            System.Action calenderNavigationAction = new System.Action(async () =>
            {
                await Context.NavigationService.NavigateAsync("Vehicle_OwnerCalendarAvailability", parameters);
            });

            Command primaryAction = new Command(async () =>
            {
                Context.ShowLoading();
                await SaveRejectReason(true);
                Context.HideLoading();
            });

            Command secondaryAction = new Command(() =>
            {
                calenderNavigationAction();
            });
            var prams = new NavigationParameters
            {
                {"Title", AppResource.suggestAlternativeDates },
                {"Message", AppResource.updateCarAvailability },
                {"PrimaryButtonText", AppResource.declineAnyway },
                {"SecondaryButtonText", AppResource.changeAvailability },
                {"PrimaryCommand", primaryAction },
                {"SecondaryCommand", secondaryAction }
            };
            await Context.NavigationService.NavigateAsync("DialogBox", prams);
        }

        /// <summary>
        /// Shows a single-button alert whose OK opens the pricing page in Rejection mode with the
        /// vehicle's current trip preferences. That page receives SaveRejectReason to finish the
        /// rejection, so nothing is rejected from this method directly.
        /// </summary>
        async Task UpdateRentalPeriod()
        {
            var onSubmitAction = new System.Func<bool, Task>(SaveRejectReason);
            Command primaryAction = new Command(async () =>
            {
                Context.ShowLoading();
                await Context.NavigationService.NavigateAsync("Vehicle_Pricing", new NavigationParameters
                {
                    {"PricingPageMode", PricingPageMode.Rejection},
                    {"TripPreferences", Context.SelectedBooking.VehicleSummary.TripPreferences},
                    {"VehicleCode", Context.SelectedBooking.VehicleSummary.Code},
                    {"OnSubmitAction", onSubmitAction},
                }
                );
                Context.HideLoading();
            });


            var prams = new NavigationParameters
            {
                {"Message", AppResource.pleaseUpdateRentalPreferences },
                {"PrimaryButtonText", Resources.AppResource.ok },
                {"PrimaryCommand", primaryAction },
            };
            await Context.NavigationService.NavigateAsync("AlertPopup", prams);
        }

        /// <summary>
        /// Chooses between two prompts by comparing the vehicle's current price from the vehicle
        /// service with the daily rate held on the booking's vehicle summary.
        /// </summary>
        async Task UpdateRentalRate()
        {
            var prices = await Context.VehicleService.GetVehiclePrice(Context.SelectedBooking.VehicleSummary.Code);

            //if difference is greater than 5
            if (System.Math.Abs(prices.Data.To - Context.SelectedBooking.VehicleSummary.TripPreferences.TotalDailyRate) > 5)
            {
                var onSubmitAction = new System.Func<bool, Task>(SaveRejectReason);
                Command primaryAction = new Command(async () =>
                {
                    Context.ShowLoading();
                    await Context.NavigationService.NavigateAsync("Vehicle_Pricing", new NavigationParameters()
                    {
                        {"PricingPageMode", PricingPageMode.Rejection},
                        {"TripPreferences", Context.SelectedBooking.VehicleSummary.TripPreferences},
                        {"VehicleCode", Context.SelectedBooking.VehicleSummary.Code},
                        {"OnSubmitAction", onSubmitAction},
                    }
                    );
                    Context.HideLoading();
                });


                var prams = new NavigationParameters
                {
                    {"Message", AppResource.didYouKnowModifyRental },
                    {"PrimaryButtonText", AppResource.modifyPrice },
                    {"PrimaryCommand", primaryAction },
                };
                await Context.NavigationService.NavigateAsync("AlertPopup", prams);
            }
            else
            {
                // The prompt collects a proposed daily rate. PreviousNumber is passed only when a
                // nonzero proposed rate already exists; otherwise it is null.
                await Context.NavigationService.NavigateAsync("Vehicle_PromptPopup", new NavigationParameters
                {
                    {"PrimaryButtonText", AppResource.send },
                    {"Placeholder", AppResource.proposedDailyRate },
                    {"Message", AppResource.letUsKnowHowMuch},
                    { "PreviousNumber", Context.SelectedBooking.VehicleSummary.TripPreferences.ProposedDailyRate.GetValueOrDefault() != 0 ? Context.SelectedBooking.VehicleSummary.TripPreferences.ToString(): null },
                    {"PrimaryAction", new System.Action<double?>(async (proposed) =>
                        {
                            Context.ShowLoading();
                            var pref = Context.SelectedBooking.VehicleSummary.TripPreferences;
                            // Writes the proposed rate onto the booking's own TripPreferences
                            // instance, and then a copy tagged with the vehicle code is sent to
                            // the service.
                            pref.ProposedDailyRate = proposed;
                            var result = await Context.VehicleService.UpdateTripPreferences(new TripPreferences(pref)
                            {
                                VehicleCode = Context.SelectedBooking.VehicleSummary.Code
                            });
                            if (result.IsSuccess)
                            {
                                await PageDialogService.DisplayAlertAsync(null, AppResource.yourProposalWasReceived, Core.FE.XAM.Resources.AppResource.ok);
                            }
                            // The rejection is saved whether or not the preference update
                            // succeeded; success only adds the confirmation alert.
                            await SaveRejectReason(true);
                            Context.HideLoading();
                        })
                    }

                });
            }
        }

        /// <summary>
        /// Builds the rejection from the page's message plus either the free-text reason (when
        /// IsOther) or the selected system reason code, then submits it in up to two steps.
        /// navigateToHome decides whether a completed rejection returns to the owner home screen;
        /// when it is false, the current page is kept.
        /// </summary>
        async Task SaveRejectReason(bool navigateToHome)
        {
            RejectBooking rejectBooking = new RejectBooking()
            {
                BookingCode = Context.SelectedBooking.BookingCode,
                RejectionMessage = Context.Message.Value
            };

            if (Context.IsOther)
            {
                rejectBooking.RejectionReason = new Models.Booking.BookingRejectionReason()
                {
                    Type = Enums.RejectionType.UserDefined,
                    UserDefinedReason = Context.RejectionReasonDescription.Value
                };
            }
            else
            {
                rejectBooking.RejectionReason = new Models.Booking.BookingRejectionReason()
                {
                    Type = Enums.RejectionType.SystemDefined,
                    SystemDefinedReasonCode = Context.SelectedReason.Value
                };
            }
            try
            {
                // The first attempt is not forced. The service may decline it and return a
                // WarningMessage, which is shown as a confirm dialog. Only if the owner confirms
                // is the same request resent with ForceRejection set to true. Dismissing leaves
                // the booking unrejected and skips navigation.
                rejectBooking.ForceRejection = false;
                var rejectionResult = await Context.BookingService.RejectBooking(rejectBooking);
                bool isRejectionOccurred = false;
                if (!rejectionResult.Data.Rejected)
                {
                    bool isConfirmed = await PageDialogService.DisplayAlertAsync(AppResource.areyouSureMassage, rejectionResult.Data.WarningMessage, AppResource.rejectBooking, Dalberex.Common.Resources.AppResource.dismiss);
                    if (isConfirmed)
                    {
                        rejectBooking.ForceRejection = true;
                        await Context.BookingService.RejectBooking(rejectBooking);
                        isRejectionOccurred = true;
                    }
                }
                else
                {
                    isRejectionOccurred = true;
                }
                if (isRejectionOccurred && navigateToHome)
                {
                    // The leading slash makes this an absolute Prism navigation, which replaces
                    // the whole stack so the owner cannot go back into the rejection flow.
                    await Context.NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                }
            }
            catch (System.Exception ex)
            {
                // A failure in either request or in the dialog is passed to the shared exception
                // handler, and no navigation happens in that case.
                Core.FE.XAM.Utilities.ExceptionsHandler.Handle(ex, Context.NavigationService, Context.PageDialogService);
            }
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            var vehicles = await Context.VehicleService.GetMyVehicles();
            // The booking's vehicle is matched by code among the owner's vehicles. If none
            // matches, only the AddVehicle entry is stored.
            var currentVehicle = vehicles.Data.FirstOrDefault(v => v.VehicleCode == Context.SelectedBooking.VehicleSummary.Code);
            var addVehicle = new Models.AddVehicle.AddVehicle(currentVehicle);
            if (currentVehicle != null)
            {
                // Both entries are stored before any branch navigates, so they are in place when
                // the follow-up pages open.
                Singleton<StateManager>.Instance.SetItem("TripPreferences", new TripPreferences(currentVehicle.TripPreferences)
                                                                                                    {
                                                                                                        VehicleCode = Context.SelectedBooking.VehicleSummary.Code
                });
            }
            Singleton<StateManager>.Instance.SetItem("AddVehicle", addVehicle);
            // Reason codes not listed here do nothing beyond showing and hiding the loading
            // indicator.
            switch (Context.SelectedReason.Value)
            {
                case "BRR-1234":
                    //Update your car availability
                    await UpdateAvailability();
                    break;
                case "BRR-1235":
                    //Update your rental preferences
                    await UpdateRentalPeriod();
                    break;
                case "BRR-1236":
                    await UpdateRentalRate();
                    break;
                case "other":
                    await SaveRejectReason(true);
                    break;
            }
            Context.HideLoading();
        }

        /// <summary>
        /// Checks the free-text description when "other" is chosen and the selected reason
        /// otherwise. It also returns false while any popup is on the Rg.Plugins popup stack.
        /// </summary>
        protected override bool DoValidate()
        {
            bool valid = Context.IsOther ? Context.RejectionReasonDescription.Validate() : Context.SelectedReason.Validate();
            return valid && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0;

        }
    }
}
