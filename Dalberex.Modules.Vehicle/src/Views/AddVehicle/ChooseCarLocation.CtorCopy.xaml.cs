/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled ahead of time; the
 * constructor here only loads that markup.
 */
using Dalberex.Common.Controls;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Core.FE.XAM.Validations;
using ReactiveUI.XamForms;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Prism.Commands;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseCarLocation : ContentPage
    {
		public ChooseCarLocation ()
		{
			// Builds the page's XAML-declared elements; named elements do not exist before this
			// call, so constructor setup must follow it.
			InitializeComponent ();
		}
	}
}
