/*
 * Defines a compiled XAML page whose base class ties it to its terms-and-conditions view model
 * type.
 */
namespace Dalberex.Views
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public sealed partial class TermsAndConditionsAggregatePage : global::Core.FE.XAM.Pages.Reactive.ReactiveContentPage<global::Dalberex.ViewModels.TermsAndConditionsAggregatePageViewModel> {
		
		/// <summary>
		/// InitializeComponent builds the layout declared in the paired XAML file.
		/// </summary>
		public TermsAndConditionsAggregatePage () => this.InitializeComponent ();
	}
}
