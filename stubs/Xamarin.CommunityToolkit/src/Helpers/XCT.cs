// Stand-in for Xamarin.CommunityToolkit 1.x: the initialisation call.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
