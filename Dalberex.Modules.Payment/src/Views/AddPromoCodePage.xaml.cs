/*
 * Code-behind for a XAML view compiled at build time; it adds no logic.
 */
using Dalberex.Modules.Payment.ViewModels;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AddPromoCodePage
    {
        /// <summary>
        /// The generated InitializeComponent builds the element tree from the markup.
        /// </summary>
        public AddPromoCodePage() => InitializeComponent();
    }
}
