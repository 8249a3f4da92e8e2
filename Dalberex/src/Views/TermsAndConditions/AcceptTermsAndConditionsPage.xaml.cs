/*
 * Code-behind for a compiled XAML page typed to AcceptTermsAndConditionsPageViewModel through a
 * reactive base page; it only loads its markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.ViewModels.TermsAndConditions;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.TermsAndConditions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AcceptTermsAndConditionsPage : ReactiveContentPage<AcceptTermsAndConditionsPageViewModel>
    {
        public AcceptTermsAndConditionsPage()
        {
            // Builds the XAML-declared elements, so named controls stay null until this call.
            InitializeComponent();
        }
    }
}
