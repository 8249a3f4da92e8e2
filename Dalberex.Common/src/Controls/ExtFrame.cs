/*
 * Frame that draws its shadow on every platform except iOS.
 */
using Xamarin.Forms;
namespace Dalberex.Common.Controls
{
    public class ExtFrame : Frame
    {
        public ExtFrame()
        {
            HasShadow = Device.RuntimePlatform != Device.iOS;
        }
    }
}
