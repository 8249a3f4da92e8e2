/*
 * Xamarin.Forms page whose constructor loads its XAML layout, then gives the settable provider
 * name a fixed default.
 */
using System.Linq.Expressions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Core.FE.XAM.Pages.Reactive;

using Dalberex.ViewModels;

namespace Dalberex.Views
{
    public sealed partial class ProviderLoginPage : ContentPage
    {
       public string ProviderName { get; set; }
        public ProviderLoginPage()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent, so anything reading ProviderName while the XAML
            // loads still sees null.
            this.ProviderName = "LinkedIn";
        }
    }
}
