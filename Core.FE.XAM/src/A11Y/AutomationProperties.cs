/*
 * Defines an attached bool property that copies each new value onto the Xamarin.Forms
 * IsInAccessibleTree property of the same object.
 */
using Xamarin.Forms;

namespace Core.FE.XAM.A11Y
{
    public static class AutomationProperties
    {
        /// <summary>
        /// The callback runs only on a change, so the default of true is never copied; only an
        /// explicitly changed value reaches the framework property.
        /// </summary>
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool), typeof(AutomationProperties), true,
            propertyChanged: (bindable, oldValue, newValue) => bindable.SetValue(Xamarin.Forms.AutomationProperties.IsInAccessibleTreeProperty, newValue));

        public static bool GetIsInAccessibleTree(BindableObject bindable) => (bool)bindable.GetValue(IsInAccessibleTreeProperty);

        public static void SetIsInAccessibleTree(BindableObject bindable, bool value) => bindable.SetValue(IsInAccessibleTreeProperty, value);
    }
}
