/*
 * Three vehicle-details commands: opening the edit page, deleting the vehicle after confirmation,
 * and paging through ratings and reviews. Each acts on the VehicleDetailsPageViewModel it was
 * built with, reading its Vehicle and services and writing results back to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Dalberex.Common.Models.Specs;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.Rating;
using Prism.Navigation;
using CoreResource = Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    internal sealed class OpenEditPageCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        public OpenEditPageCommandHandler(VehicleDetailsPageViewModel context) : base(nameof(Vehicle), nameof(OpenEditPageCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // The full vehicle goes through StateManager under "MyVehicle", while the navigation
            // parameters carry only its code and the edit mode.
            Singleton<StateManager>.Instance.SetItem("MyVehicle", Context.Vehicle);
            await Context.NavigationService.NavigateAsync($"Vehicle_{C.EDIT_MY_VEHICLE_MENU_KEY}", new NavigationParameters { { "VehicleCode", Context.Vehicle?.VehicleCode }, { "AddVehicleMode", AddVehicleMode.EditVehicle } });
        }
    }

    internal sealed class DeleteVehicleCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        public DeleteVehicleCommandHandler(VehicleDetailsPageViewModel context) : base(nameof(Vehicle), nameof(DeleteVehicleCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // The confirmation shows the vehicle's make and model; choosing cancel returns before
            // any loading indicator or request.
            if (!await Context.PageDialogService.DisplayAlertAsync(null, Context.Vehicle?.VehicleMakeAndModel, CoreResource.ok, CoreResource.cancel))
            {
                return;
            }

            Context.ShowLoading();
            try
            {
                var response = await Context.VehicleService.DeleteVehicle(Context.Vehicle.VehicleCode);
                // Only a response whose Data is true navigates back; a false or missing result
                // leaves the user on the page.
                if (response?.Data == true)
                {
                    await Context.NavigationService.GoBackAsync();
                }
            }
            finally
            {
                // Placed in finally so the indicator is hidden even when the delete request
                // throws.
                Context.HideLoading();
            }
        }
    }

    internal sealed class LoadMoreReviewsCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        /// <summary>
        /// True continues from the reviews already loaded; false starts again from the first page.
        /// </summary>
        private readonly bool _append;

        public LoadMoreReviewsCommandHandler(VehicleDetailsPageViewModel context, bool append) : base(nameof(Vehicle), nameof(LoadMoreReviewsCommandHandler), context)
        {
            _append = append;
        }

        protected override async Task DoHandle()
        {
            var loaded = _append ? Context.VehicleRatingsAndReviews ?? new List<Common.Models.Specs.VehicleRatesAndReviews>() : new List<Common.Models.Specs.VehicleRatesAndReviews>();
            // The page number follows from how many reviews are held. With a PageSize of 10 and 25
            // loaded, 25 / 10 + 1 asks for page 3; a fresh load with 0 items asks for page 1.
            var response = await Context.VehicleService.GetVehicleRatingsAndReviews(new VehicleRatingCriteria
            {
                VehicleCode = Context.Vehicle?.VehicleCode,
                Pagination = new Pagination
                {
                    PageSize = VehicleDetailsPageViewModel.PageSize,
                    PageNumber = (loaded.Count / VehicleDetailsPageViewModel.PageSize) + 1
                }
            });

            // A missing response or data leaves the count and the loaded reviews as they were.
            if (response?.Data == null)
            {
                return;
            }

            Context.CountReviews = response.Data.Count;
            // A new list is built from the kept reviews plus this page, so the property receives a
            // new reference; a page with no reviews adds nothing.
            Context.VehicleRatingsAndReviews = loaded.Concat(response.Data.RatesAndReviews ?? Enumerable.Empty<Common.Models.Specs.VehicleRatesAndReviews>()).ToList();
        }

        /// <summary>
        /// The handler counts as valid only once a vehicle is loaded, since the request is keyed by
        /// its code.
        /// </summary>
        protected override bool DoValidate() => Context.Vehicle != null;
    }
}
