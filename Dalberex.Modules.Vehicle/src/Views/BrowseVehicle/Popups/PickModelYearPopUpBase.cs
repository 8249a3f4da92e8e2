/*
 * Declares an empty base page that ties PickModelYearPopUpViewModel to a popup returning a
 * nullable pair of nullable integers.
 */
using System;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Core.FE.XAM.Pages.Reactive;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    /// <summary>
    /// The outer nullable allows no result at all, while either integer inside a returned pair may
    /// still be null.
    /// </summary>
    public class PickModelYearPopUpBase : ReactiveResultPopUpPage<
        PickModelYearPopUpViewModel,
        ValueTuple<int?, int?>?>
    {
    }
}
