/*
 * Declares the page's ReactiveUI commands as get-only properties, so each must be assigned in a
 * constructor of this partial class and every reader sees the same instance afterwards. Every
 * command produces Unit, so its result carries no data. All but two also take Unit, meaning they
 * are run without an argument.
 */
using System.Reactive;
using System.Reactive.Linq;
using Dalberex.Common.Extensions;
using Dalberex.Common.Resources;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages.Dialogs;
using Dalberex.Modules.Vehicle.Views.DriverPages;
using Humanizer;
using Newtonsoft.Json;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public sealed partial class OnGoingTripPageViewModel : Core.FE.XAM.ViewModels.Reactive.ReactivePageViewModel
    {
        public ReactiveCommand<Unit, Unit> CallServiceCenterContactCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenPaymentAreaCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenInspectionAreaCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenBrowseCarsCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenOwnerProfileCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenEndTripInstructionCommand { get; }

        /// <summary>
        /// One of the two commands typed with a string input, so the string given to Execute is
        /// passed to its handler.
        /// </summary>
        public ReactiveCommand<string, Unit> OpenGoogleMapsCommand { get; }

        public ReactiveCommand<Unit, Unit> InteriorTripInspectionsCommand { get; }

        public ReactiveCommand<Unit, Unit> ExteriorTripInspectionsCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenAlredorCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenInvoiceDialogCommand { get; }

        /// <summary>
        /// The other string-typed command; callers must supply a string value when running it,
        /// unlike the Unit commands.
        /// </summary>
        public ReactiveCommand<string, Unit> ShowDescriptionCommand { get; }

        public ReactiveCommand<Unit, Unit> ContactSupportCommand { get; }

        public ReactiveCommand<Unit, Unit> ReportAccidentCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenPickupDeliveryLocationCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenDropOffDeliveryLocationCommand { get; }

        public ReactiveCommand<Unit, Unit> ExtendTripCommand { get; }

        public ReactiveCommand<Unit, Unit> PayNowCommand { get; }
    }
}
