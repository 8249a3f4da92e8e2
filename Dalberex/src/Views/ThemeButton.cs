/*
 * A Button subclass with no added members, usable as a distinct type.
 */
using Xamarin.Forms;

namespace Dalberex.Views
{
    public class ThemeButton : Button
    {
    }
}
