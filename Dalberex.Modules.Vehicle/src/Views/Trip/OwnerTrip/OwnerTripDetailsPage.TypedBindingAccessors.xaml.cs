/*
 * Pairs of static selectors read a command from an OwnerTripDetailsPageViewModel and return the
 * view model itself as the source object. Each command selector returns the command with true when
 * a view model is given, and a default tuple otherwise. That tuple shape matches the getter form
 * that Xamarin.Forms typed bindings take. The selectors share no state, so they can be called in
 * any order.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Prism.Commands;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class OwnerTripDetailsPage : ContentPage
    {
        /// <summary>
        /// The null check means a missing view model yields an empty result instead of a
        /// NullReferenceException.
        /// </summary>
        private static (DelegateCommand, bool) SelectPickUpInstructionsCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.OpenPickUpInstructionsCommand, true);
            }
            // The default value here is (null, false). The false flag marks that no value could be
            // read, which differs from a view model whose command is itself null.
            return default;
        }

        /// <summary>
        /// Returns the view model unchanged, typed as object, so a null view model comes back as
        /// null.
        /// </summary>
        private static object SelectPickUpInstructionsSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static (DelegateCommand, bool) SelectCancelTripCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.CancelTripCommand, true);
            }
            return default;
        }

        private static object SelectCancelTripSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Reads the same OpenPickUpInstructionsCommand property as
        /// SelectPickUpInstructionsCommand.
        /// </summary>
        private static (DelegateCommand, bool) SelectScheduledPickUpInstructionsCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.OpenPickUpInstructionsCommand, true);
            }
            return default;
        }

        private static object SelectScheduledPickUpInstructionsSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        private static (DelegateCommand, bool) SelectCheckInspectionCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.CheckInspectionCommand, true);
            }
            return default;
        }

        private static object SelectCheckInspectionSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// Like SelectCancelTripCommand, this reads CancelTripCommand, so changing that property
        /// affects both selectors.
        /// </summary>
        private static (DelegateCommand, bool) SelectScheduledCancelTripCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.CancelTripCommand, true);
            }
            return default;
        }

        private static object SelectScheduledCancelTripSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }

        /// <summary>
        /// For a null view model this gives (null, false), not a null StartInspectionCommand with
        /// true.
        /// </summary>
        private static (DelegateCommand, bool) SelectStartInspectionCommand(OwnerTripDetailsPageViewModel viewModel)
        {
            var source = viewModel;
            if (viewModel != null)
            {
                return (source.StartInspectionCommand, true);
            }
            return default;
        }

        private static object SelectStartInspectionSource(OwnerTripDetailsPageViewModel viewModel)
        {
            return viewModel;
        }
    }
}
