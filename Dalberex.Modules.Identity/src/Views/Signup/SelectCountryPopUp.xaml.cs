/*
 * Code-behind for a compiled XAML popup view that adds no logic beyond loading its markup in the
 * constructor.
 */
using System.Reactive.Disposables;
using Core.FE.XAM.Base;
using Prism.Navigation;
using ReactiveUI.XamForms;

using Dalberex.Modules.Identity.ViewModels.SignUp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SelectCountryPopUp: SelectCountryPopUpBase
    {
        public SelectCountryPopUp()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
