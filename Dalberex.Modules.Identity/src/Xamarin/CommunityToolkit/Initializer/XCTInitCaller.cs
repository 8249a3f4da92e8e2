/*
 * Runs the Xamarin Community Toolkit's XCT.Init through an instance method.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
	using Xamarin.CommunityToolkit.Helpers;

	sealed class XCTInitCaller
	{
		public void CallInit()
		{
			XCT.Init();
		}
	}
}
