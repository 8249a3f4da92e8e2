/*
 * Subclasses the Xamarin.Forms Editor without adding any members.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class ExtendedEditor : Editor
    {
    }
}
