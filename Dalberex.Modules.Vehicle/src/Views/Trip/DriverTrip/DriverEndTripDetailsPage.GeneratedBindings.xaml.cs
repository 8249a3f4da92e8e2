/*
 * Static accessors for the end-of-trip details page resolve, read and write binding paths against
 * its view model: the page-level flags, indices, inspection lists and commands, and the counters
 * and completion images held on the view model's trip details. Each getter returns a pair whose
 * second item tells whether the whole path could be followed. Each setter writes only when that
 * same path resolves. The part methods return the object found at each hop of a path, from the
 * view model itself to its TripDetails. The page's markup is applied separately through the
 * runtime loader at the top of the class.
 */
using System.Collections.Generic;
using System.Reactive;
using Core.FE.XAM.Models;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverEndTripDetailsPage : ReactiveContentPage<DriverEndTripDetailsPageViewModel>
    {
        /// <summary>
        /// Loads the markup tied to this page type at run time and applies it to this instance, so
        /// the named elements and bindings exist only after this call.
        /// </summary>
        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(DriverEndTripDetailsPage));
        }

        /// <summary>
        /// Every getter here uses the same pair shape: the value plus true when the path resolves,
        /// or default otherwise. A null view model gives (false, false), while a live one whose
        /// IsBusy is false gives (false, true). Only the second item separates these cases.
        /// </summary>
        private static (bool, bool) GetIsBusy(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.IsBusy, true) : default;
        }

        /// <summary>
        /// Returns the first hop of the IsBusy path, which is the view model itself and may be
        /// null. The other part methods that return the view model follow the same pattern.
        /// </summary>
        private static object IsBusyViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reading needs two hops: a non-null view model and a TripDetails that matches
        /// DriverTripDetails. For example, details holding ExtraLiters 12 give (12, true), while a
        /// null view model, a null TripDetails or a TripDetails of another type gives (0, false).
        /// </summary>
        private static (int, bool) GetExtraLiters(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.ExtraLiters, true) : default;
        }

        /// <summary>
        /// Uses the same two-hop check as the getter. When either hop fails, the value is dropped
        /// without any error, so a write made before TripDetails is set has no effect.
        /// </summary>
        private static void SetExtraLiters(DriverEndTripDetailsPageViewModel viewModel, int value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.ExtraLiters = value;
            }
        }

        private static object ExtraLitersViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Returns the second hop of the ExtraLiters path. Unlike the getters and setters, it reads
        /// viewModel.TripDetails without a null check, so the caller must pass a non-null view
        /// model. It may still return null or an object that is not a DriverTripDetails.
        /// </summary>
        private static object ExtraLitersTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        /// <summary>
        /// Works the same way as the ExtraLiters getter but reads ExtraKiloMeters. It returns (0,
        /// false) when the view model or a DriverTripDetails TripDetails is missing.
        /// </summary>
        private static (int, bool) GetExtraKiloMeters(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.ExtraKiloMeters, true) : default;
        }

        /// <summary>
        /// Writes ExtraKiloMeters only when TripDetails matches DriverTripDetails. Otherwise the
        /// value is ignored.
        /// </summary>
        private static void SetExtraKiloMeters(DriverEndTripDetailsPageViewModel viewModel, int value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.ExtraKiloMeters = value;
            }
        }

        private static object ExtraKiloMetersViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Second hop of the ExtraKiloMeters path, with the same non-null view model precondition
        /// as the other TripDetails parts.
        /// </summary>
        private static object ExtraKiloMetersTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        /// <summary>
        /// For the image properties, the flag matters even more than for the counters. (null, true)
        /// means the details exist but no dashboard image is held yet, while (null, false) means
        /// the path itself did not resolve.
        /// </summary>
        private static (Image, bool) GetVehicleDashBoardImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleDashBoardImageAtComplete, true) : default;
        }

        /// <summary>
        /// Assigns the dashboard image, which may be null, onto the details only when both hops
        /// resolve.
        /// </summary>
        private static void SetVehicleDashBoardImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleDashBoardImageAtComplete = value;
            }
        }

        private static object VehicleDashBoardImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Second hop of the dashboard image path. The view model must not be null here.
        /// </summary>
        private static object VehicleDashBoardImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        /// <summary>
        /// Needs only the first hop. A present view model yields (command, true) even if the
        /// command property itself is null.
        /// </summary>
        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleDashBoardImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleDashBoardImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleDashBoardImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// StartExteriorIndex sits directly on the view model, so only one hop is checked. A null
        /// view model gives (0, false), which cannot be confused with a real index of 0 reported as
        /// (0, true).
        /// </summary>
        private static (int, bool) GetStartExteriorIndex(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.StartExteriorIndex, true) : default;
        }

        /// <summary>
        /// Needs only a non-null view model. The index value is passed through unchanged, with no
        /// range check against StartExteriorTripInspections.
        /// </summary>
        private static void SetStartExteriorIndex(DriverEndTripDetailsPageViewModel viewModel, int value)
        {
            if (viewModel != null)
            {
                viewModel.StartExteriorIndex = value;
            }
        }

        private static object StartExteriorIndexViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Returns the list reference held by the view model. When the view model is present, the
        /// flag is true even if that list is null or empty.
        /// </summary>
        private static (List<TripInspectionsStartTrip>, bool) GetStartExteriorTripInspections(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.StartExteriorTripInspections, true) : default;
        }

        private static object StartExteriorTripInspectionsViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Single-hop getter for the exterior inspection command.
        /// </summary>
        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToExteriorInspectionCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToExteriorInspectionCommand, true) : default;
        }

        private static object GoToExteriorInspectionViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Mirrors the exterior index getter for the interior inspection position.
        /// </summary>
        private static (int, bool) GetStartInteriorIndex(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.StartInteriorIndex, true) : default;
        }

        /// <summary>
        /// Writes the interior index whenever the view model exists, with no bounds check.
        /// </summary>
        private static void SetStartInteriorIndex(DriverEndTripDetailsPageViewModel viewModel, int value)
        {
            if (viewModel != null)
            {
                viewModel.StartInteriorIndex = value;
            }
        }

        private static object StartInteriorIndexViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Returns the interior inspection list as held by the view model, under the same
        /// single-hop rule as the exterior list.
        /// </summary>
        private static (List<TripInspectionsStartTrip>, bool) GetStartInteriorTripInspections(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.StartInteriorTripInspections, true) : default;
        }

        private static object StartInteriorTripInspectionsViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Single-hop getter for the interior inspection command.
        /// </summary>
        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToInteriorInspectionCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToInteriorInspectionCommand, true) : default;
        }

        private static object GoToInteriorInspectionViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Front image getter with the same two-hop rule and the same null-versus-unresolved
        /// distinction as the dashboard image.
        /// </summary>
        private static (Image, bool) GetVehicleFrontImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleFrontImageAtComplete, true) : default;
        }

        /// <summary>
        /// Stores the front image only when TripDetails is a DriverTripDetails.
        /// </summary>
        private static void SetVehicleFrontImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleFrontImageAtComplete = value;
            }
        }

        private static object VehicleFrontImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static object VehicleFrontImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleFrontImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleFrontImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleFrontImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Back image getter that follows the shared two-hop pattern.
        /// </summary>
        private static (Image, bool) GetVehicleBackImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleBackImageAtComplete, true) : default;
        }

        /// <summary>
        /// Stores the back image under the same two-hop condition.
        /// </summary>
        private static void SetVehicleBackImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleBackImageAtComplete = value;
            }
        }

        private static object VehicleBackImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static object VehicleBackImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleBackImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleBackImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleBackImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Left image getter that follows the shared two-hop pattern.
        /// </summary>
        private static (Image, bool) GetVehicleLeftImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleLeftImageAtComplete, true) : default;
        }

        /// <summary>
        /// Stores the left image under the same two-hop condition.
        /// </summary>
        private static void SetVehicleLeftImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleLeftImageAtComplete = value;
            }
        }

        private static object VehicleLeftImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static object VehicleLeftImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleLeftImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleLeftImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleLeftImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Right image getter that follows the shared two-hop pattern.
        /// </summary>
        private static (Image, bool) GetVehicleRightImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleRightImageAtComplete, true) : default;
        }

        /// <summary>
        /// Stores the right image under the same two-hop condition.
        /// </summary>
        private static void SetVehicleRightImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleRightImageAtComplete = value;
            }
        }

        private static object VehicleRightImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static object VehicleRightImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleRightImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleRightImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleRightImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Roof image getter that follows the shared two-hop pattern.
        /// </summary>
        private static (Image, bool) GetVehicleRoofImageAtComplete(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel?.TripDetails is DriverTripDetails details ? (details.VehicleRoofImageAtComplete, true) : default;
        }

        /// <summary>
        /// Stores the roof image under the same two-hop condition.
        /// </summary>
        private static void SetVehicleRoofImageAtComplete(DriverEndTripDetailsPageViewModel viewModel, Image value)
        {
            if (viewModel?.TripDetails is DriverTripDetails details)
            {
                details.VehicleRoofImageAtComplete = value;
            }
        }

        private static object VehicleRoofImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Second hop of the roof image path. The view model must not be null here.
        /// </summary>
        private static object VehicleRoofImageTripDetailsPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel.TripDetails;
        }

        /// <summary>
        /// Single-hop getter for the roof image command. The flag reports only that the view model
        /// exists.
        /// </summary>
        private static (ReactiveCommand<Unit, Unit>, bool) GetGoToVehicleRoofImageAtCompleteCommand(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.GoToVehicleRoofImageAtCompleteCommand, true) : default;
        }

        private static object GoToVehicleRoofImageViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// EndExteriorIndex is read straight from the view model. Unlike the start indices, no list
        /// accessor for it appears in this class.
        /// </summary>
        private static (int, bool) GetEndExteriorIndex(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel != null ? (viewModel.EndExteriorIndex, true) : default;
        }

        /// <summary>
        /// Writes the end exterior index when the view model exists and otherwise does nothing.
        /// </summary>
        private static void SetEndExteriorIndex(DriverEndTripDetailsPageViewModel viewModel, int value)
        {
            if (viewModel != null)
            {
                viewModel.EndExteriorIndex = value;
            }
        }

        /// <summary>
        /// First and only hop of the EndExteriorIndex path, returning the view model as is.
        /// </summary>
        private static object EndExteriorIndexViewModelPart(DriverEndTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }
    }
}
