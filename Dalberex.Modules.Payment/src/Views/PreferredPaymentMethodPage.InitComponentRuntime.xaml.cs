using Dalberex.Modules.Payment.ViewModels;
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;

namespace Dalberex.Modules.Payment.Views
{
	[XamlFilePath("Views\\PreferredPaymentMethodPage.xaml")]
	public sealed partial class PreferredPaymentMethodPage : ReactiveContentPage<PreferredPaymentMethodPageViewModel>
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private ReactiveContentPage<PreferredPaymentMethodPageViewModel> ContentPage;
		
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PreferredPaymentMethodPage));
			ContentPage = this.FindByName<ReactiveContentPage<PreferredPaymentMethodPageViewModel>>("ContentPage");
		}
	}
}
