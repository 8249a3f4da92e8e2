#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("Dalberex.Droid.Resource", IsApplication=true)]

namespace Dalberex.Droid
{
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.3.99.16")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
