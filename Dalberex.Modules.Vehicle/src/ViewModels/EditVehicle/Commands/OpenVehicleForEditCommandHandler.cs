/*
 * Navigates from the vehicle edit menu to the page chosen when the handler was built. When the
 * menu view model is in new mode, the handler always opens the vehicle info page in New mode;
 * otherwise it switches on the stored page value and passes the menu's vehicle, or its code, as
 * navigation parameters. The view model is shared state: the handler turns on its loading
 * indicator and clears its CanExecute flag before navigating, then restores both afterwards.
 * Because validation reads that same flag, a second tap during an in-flight navigation is refused.
 */
using Dalberex.Modules.Vehicle.Views.AddVehicle;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.Calendar;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    /// <summary>
    /// Binds one menu entry to its destination page; the generic argument makes the base expose the
    /// menu view model as Context.
    /// </summary>
    internal sealed class OpenVehicleForEditCommandHandler : BaseCommandHandler<EditMyVehicleMenuPageViewModel>
    {
        /// <summary>
        /// Fixed for the handler's lifetime, so each menu entry that needs a different destination
        /// needs its own handler instance.
        /// </summary>
        private readonly EditVehiclePage _page;

        /// <summary>
        /// The context supplies the vehicle, the mode flag and the loading and enablement state
        /// that DoHandle reads and writes.
        /// </summary>
        public OpenVehicleForEditCommandHandler(EditMyVehicleMenuPageViewModel context, EditVehiclePage page)
            : base("Vehicle", nameof(OpenVehicleForEditCommandHandler), context)
        {
            _page = page;
        }

        /// <summary>
        /// Runs at most one navigation per call and always ends by hiding the loader and
        /// re-enabling the command when the awaited navigation returns.
        /// </summary>
        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            
            // Cleared before the first await so that DoValidate rejects repeated invocations until
            // the navigation completes.
            Context.CanExecute = false;

            // In new mode the selected page is ignored: a vehicle being created is always sent to
            // the info page first, in New mode.
            if (Context.IsNewMode)
            {
                await NavigationService.NavigateAsync("Vehicle_AddVehicleInfo", new NavigationParameters
                {
                    {nameof(AddVehicleInfoPage.AddVehicleInfoPageMode), AddVehicleInfoPageMode.New},
                    {nameof(AddVehicleInfoPage.Vehicle), Context.MyVehicle}
                });
            }
            else
            {
                // Each destination has an Edit-mode arm that forwards the current vehicle so the
                // target page can show and change its existing data.
                switch (_page)
                {
                    case EditVehiclePage.VehicleInfo when Context.IsNewMode:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleInfo",
                            new NavigationParameters
                            {
                                {nameof(AddVehicleInfoPage.AddVehicleInfoPageMode), AddVehicleInfoPageMode.New},
                                {nameof(AddVehicleInfoPage.Vehicle), Context.MyVehicle}
                            });
                        break;
                    // Edit mode tells the info page to load the passed vehicle rather than start
                    // an empty one.
                    case EditVehiclePage.VehicleInfo:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleInfo",
                            new NavigationParameters
                            {
                                {nameof(AddVehicleInfoPage.AddVehicleInfoPageMode), AddVehicleInfoPageMode.Edit},
                                {nameof(AddVehicleInfoPage.Vehicle), Context.MyVehicle}
                            });
                        break;
                    case EditVehiclePage.VehicleDelivery when Context.IsNewMode:
                        await NavigationService.NavigateAsync("VehicleDeliveryPageString",
                            new NavigationParameters
                            {
                                {"MyVehicle", Context.MyVehicle}, {"EditMyVehicleMenuPageViewModel", false}
                            });
                        break;
                    // The delivery page receives the vehicle under "MyVehicle" and a boolean true
                    // under the menu view model's name, which marks that the page was opened from
                    // this menu.
                    case EditVehiclePage.VehicleDelivery:
                        await NavigationService.NavigateAsync("VehicleDeliveryPageString",
                            new NavigationParameters
                            {
                                {"MyVehicle", Context.MyVehicle}, {"EditMyVehicleMenuPageViewModel", true}
                            });
                        break;
                    
                    case EditVehiclePage.VehicleImages when Context.IsNewMode:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleImages", new NavigationParameters
                        {
                            {nameof(AddVehicleImagesPage.AddVehicleImagesPageMode), AddVehicleImagesPageMode.New},
                            {nameof(AddVehicleImagesPage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    // Images, specs and license all follow the same pattern: the page's mode
                    // property name as key with the Edit value, plus the vehicle under the page's
                    // Vehicle property name.
                    case EditVehiclePage.VehicleImages:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleImages", new NavigationParameters
                        {
                            {nameof(AddVehicleImagesPage.AddVehicleImagesPageMode), AddVehicleImagesPageMode.Edit},
                            {nameof(AddVehicleImagesPage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    
                    case EditVehiclePage.VehicleSpecs when Context.IsNewMode:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleSpecs", new NavigationParameters
                        {
                            {nameof(AddVehicleSpecsPage.AddVehicleSpecsPageMode), AddVehicleSpecsPageMode.New},
                            {nameof(AddVehicleSpecsPage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    case EditVehiclePage.VehicleSpecs:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleSpecs", new NavigationParameters
                        {
                            {nameof(AddVehicleSpecsPage.AddVehicleSpecsPageMode), AddVehicleSpecsPageMode.Edit},
                            {nameof(AddVehicleSpecsPage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    
                    case EditVehiclePage.VehicleLicense when Context.IsNewMode:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleLicense", new NavigationParameters
                        {
                            {nameof(AddVehicleLicensePage.AddVehicleLicensePageMode), AddVehicleLicensePageMode.New},
                            {nameof(AddVehicleLicensePage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    case EditVehiclePage.VehicleLicense:
                        await NavigationService.NavigateAsync("Vehicle_AddVehicleLicense", new NavigationParameters
                        {
                            {nameof(AddVehicleLicensePage.AddVehicleLicensePageMode), AddVehicleLicensePageMode.Edit},
                            {nameof(AddVehicleLicensePage.Vehicle), Context.MyVehicle}
                        });
                        break;
                    
                    // Only a marker string is passed here, with no vehicle, so the inspection page
                    // must know which vehicle it belongs to from elsewhere.
                    case EditVehiclePage.VehicleAutoCareInspection:
                        await NavigationService.NavigateAsync("Vehicle_AutoCareInspection", new NavigationParameters
                        {
                            { "EditMyVehicleMenuPageViewModel", nameof(EditMyVehicleMenuPageViewModel) }
                        });
                        break;
                    case EditVehiclePage.VehiclePricing when Context.IsNewMode:
                        await Context.NavigationService.NavigateAsync("Vehicle_Pricing",
                            new NavigationParameters
                            {
                                {
                                    nameof(PricingPage.PricingPageMode),
                                    PricingPageMode.New
                                },
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    // The pricing arms navigate through the context's NavigationService instead of
                    // the handler's own, and key the vehicle with the literal "Vehicle".
                    case EditVehiclePage.VehiclePricing:
                        await Context.NavigationService.NavigateAsync("Vehicle_Pricing",
                            new NavigationParameters
                            {
                                {
                                    nameof(PricingPage.PricingPageMode),
                                    PricingPageMode.Edit
                                },
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    case EditVehiclePage.VehiclePreferences when Context.IsNewMode:
                        await Context.NavigationService.NavigateAsync("Vehicle_Pricing",
                            new NavigationParameters
                            {
                                {
                                    nameof(PricingPage.PricingPageMode),
                                    PricingPageMode.New
                                },
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    // This arm targets the same pricing route and parameters as the VehiclePricing
                    // arm above.
                    case EditVehiclePage.VehiclePreferences:
                        await Context.NavigationService.NavigateAsync("Vehicle_Pricing",
                            new NavigationParameters
                            {
                                {
                                    nameof(PricingPage.PricingPageMode),
                                    PricingPageMode.Edit
                                },
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    // Chosen only when the vehicle has trip preferences with a positive daily
                    // rate; for example a rate of 40 takes this arm, while a rate of 0 or missing
                    // preferences makes the null-conditional comparison false and falls to the
                    // next arm.
                    case EditVehiclePage.VehicleCalendar when Context.MyVehicle.TripPreferences?.DailyRate > 0:
                        // Besides the vehicle code, adds a marker entry keyed and valued with the
                        // menu view model's name, which the calendar page receives only when a
                        // rate is set.
                        await Context.NavigationService.NavigateAsync("Vehicle_OwnerCalendarAvailability",
                            new NavigationParameters
                                {
                                    { nameof(EditMyVehicleMenuPageViewModel), nameof(EditMyVehicleMenuPageViewModel) },
                                    { "VehicleCode", Context.MyVehicle.VehicleCode }
                                });
                        break;
                    case EditVehiclePage.VehicleCalendar:
                        // Without a daily rate the calendar is opened with just the vehicle code.
                        await Context.NavigationService.NavigateAsync("Vehicle_OwnerCalendarAvailability",
                            new NavigationParameters
                                {
                                    { "VehicleCode", Context.MyVehicle.VehicleCode }
                                });
                        break;
                    case EditVehiclePage.VehicleInsurance when Context.IsNewMode:
                        await NavigationService.NavigateAsync("Vehicle_InsurancePackageChoice",
                            new NavigationParameters
                            {
                                {nameof(InsurancePackageChoicePage.InsurancePackageChoicePageMode), InsurancePackageChoicePageMode.New},
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    // The insurance page gets its mode under its own mode property name but the
                    // vehicle under the literal key "Vehicle", as the pricing page does.
                    case EditVehiclePage.VehicleInsurance:
                        await NavigationService.NavigateAsync("Vehicle_InsurancePackageChoice",
                            new NavigationParameters
                            {
                                {nameof(InsurancePackageChoicePage.InsurancePackageChoicePageMode), InsurancePackageChoicePageMode.Edit},
                                { "Vehicle", Context.MyVehicle }
                            });
                        break;
                    case EditVehiclePage.TripHistory:
                        // Trip history needs no vehicle parameters and is opened with a bare
                        // route.
                        await NavigationService.NavigateAsync("Trip_Trips");
                        break;
                    // Any other page value performs no navigation, yet the loader and CanExecute
                    // are still reset below.
                    default:
                        break;
                }
            }
            
            // Reached only after the awaited navigation returns, so the indicator covers the whole
            // navigation.
            Context.HideLoading();

            Context.CanExecute = true;
        }

        /// <summary>
        /// Validation depends only on the flag toggled in DoHandle, not on the vehicle or the
        /// selected page.
        /// </summary>
        protected override bool DoValidate() => Context.CanExecute;
    }
}
