/*
 * Code-behind for a XAML-compiled card view typed to CartItem through ReactiveContentView.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CartItemCard : ReactiveContentView<CartItem>
    {
        public CartItemCard()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
