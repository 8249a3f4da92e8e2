using Core.FE.XAM.Converters;
using Dalberex.Modules.Payment.Models.Observables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DrarinoPaymentCard : ContentView
    {
        public DrarinoPaymentCard()
        {
            // Builds the XAML tree; its compiled bindings expect a DrarinoTransaction
            // BindingContext.
            InitializeComponent();
        }
    }
}
