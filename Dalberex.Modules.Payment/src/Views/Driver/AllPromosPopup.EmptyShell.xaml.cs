using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using DynamicData;
using DynamicData.Binding;

namespace Dalberex.Modules.Payment.Views.Driver
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class AllPromosPopup : PopupPage
	{
	}
}
