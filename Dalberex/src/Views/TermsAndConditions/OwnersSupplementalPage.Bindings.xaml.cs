/*
 * Builds Xamarin.Forms bindings whose paths come from nameof on view model members, so renaming a
 * member updates the path at compile time.
 */
using System.Reactive.Linq;
using Dalberex.Extensions;
using Dalberex.ViewModels.TermsAndConditions;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.TermsAndConditions
{
    public partial class OwnersSupplementalPage : ContentPage
    {
        // Bindings used by the page layout against TermsAndConditionsPageViewModel.
        private static Binding CreateGoBackBinding()
        {
            // Each call returns a new Binding with no Source, so it resolves against the
            // BindingContext of the element it is attached to.
            return new Binding(nameof(TermsAndConditionsPageViewModel.GoBack));
        }

        private static Binding CreateBrowseLinkBinding()
        {
            return new Binding(nameof(TermsAndConditionsPageViewModel.BrowseLinkCommand));
        }

        private static Binding CreateNavigateToPageBinding()
        {
            return new Binding(nameof(TermsAndConditionsPageViewModel.NavigateToPageCommand));
        }

        private static Binding CreatePrivacyPolicyPageBinding()
        {
            // nameof yields just the bare member name, and the actual lookup happens at runtime
            // against that context.
            return new Binding(nameof(TermsAndConditionsPageViewModel.PrivacyPolicyPage));
        }
    }
}
