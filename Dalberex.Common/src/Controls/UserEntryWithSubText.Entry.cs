/*
 * Declares the bindable Placeholder property; its change callback assigns each new value to the
 * control's Placeholder member.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public partial class UserEntryWithSubText
    {
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(UserEntryWithSubText),
            propertyChanged: (bindable, oldValue, newValue) => ((UserEntryWithSubText)bindable).Placeholder = (string)newValue);
    }
}
