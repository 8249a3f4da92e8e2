/*
 * Shows a colored tier badge driven by a bindable TierCategory value. When the bound value
 * changes, the static callback reads the new tier, shows the badge and fills its inner element
 * with a color resource named after that tier. Any other value hides the badge.
 */
using System.Runtime.CompilerServices;
using Dalberex.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TierBadge : ContentView
    {
        /// <summary>
        /// The default of -1 is none of the four handled tiers, so it lands in the hiding branch
        /// whenever the callback sees it.
        /// </summary>
        public static readonly BindableProperty TierCategoryProperty =
            BindableProperty.Create(propertyName: nameof(TierCategory),
                returnType: typeof(TierCategory),
                declaringType: typeof(TierBadge),
                defaultValue: (TierCategory)(-1),
                propertyChanged: TierChanged,
                defaultBindingMode: BindingMode.OneWay);

        public TierCategory TierCategory
        {
            get => (TierCategory)GetValue(TierCategoryProperty);
            set => SetValue(TierCategoryProperty, value);
        }
        
        public TierBadge()
        {
            InitializeComponent();
            
        }

        private static void TierChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var badge = (TierBadge) bindable;
            // Reads the property instead of newValue; both hold the new tier by the time the
            // callback runs. Each color key must exist in the application resources and hold a
            // Color, or the lookup or cast fails.
            switch (badge.TierCategory)
            {
                case TierCategory.Bronze:
                    badge.IsVisible = true;
                    badge.badgeFill.BackgroundColor = (Color)Application.Current.Resources["Bronze"];
                    break;

                case TierCategory.Silver:
                    badge.IsVisible = true;
                    badge.badgeFill.BackgroundColor = (Color)Application.Current.Resources["Silver"];
                    break;

                case TierCategory.Gold:
                    badge.IsVisible = true;
                    badge.badgeFill.BackgroundColor = (Color)Application.Current.Resources["Gold"];
                    break;

                case TierCategory.Platinum:
                    badge.IsVisible = true;
                    badge.badgeFill.BackgroundColor = (Color)Application.Current.Resources["Platinum"];
                    break;

                // Covers -1 and any other enum value not named above.
                default:
                    badge.IsVisible = false;
                    badge.BackgroundColor = Color.Transparent;
                    break;
            }
            
        }
    }
}
