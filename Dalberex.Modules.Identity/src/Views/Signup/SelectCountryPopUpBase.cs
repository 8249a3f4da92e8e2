/*
 * Closes the generic reactive result popup over SelectCountryPopUpViewModel and UserCountry,
 * giving a non-generic class that other code can derive from or reference without repeating both
 * type arguments; it adds no members.
 */
using Core.FE.XAM;
using Core.FE.XAM.Command;
using Core.FE.XAM.Filter;
using Core.FE.XAM.Loading;
using Core.FE.XAM.Messaging;
using Core.FE.XAM.Navigation;
using Core.FE.XAM.Navigation.Parameters;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Pages.Result;
using Core.FE.XAM.Validations;
using DynamicData;
using Dalberex.Common.Helpers;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using ReactiveUI;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.Views.Signup
{
    public class SelectCountryPopUpBase : ReactiveResultPopUpPage<SelectCountryPopUpViewModel, UserCountry>
    {
    }
}
