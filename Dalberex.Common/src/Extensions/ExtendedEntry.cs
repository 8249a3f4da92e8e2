/*
 * Subclasses the Xamarin.Forms Entry without adding any members.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class ExtendedEntry : Entry
    {
    }
}
