/*
 * Entry subclass that adds no behaviour beyond being its own type.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed class CustomEntry : Entry
    {
        public CustomEntry() : base()
        {
        }
    }
}
