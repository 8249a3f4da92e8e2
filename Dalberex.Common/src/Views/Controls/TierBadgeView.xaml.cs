/*
 * Defines a badge view that holds an owner tier in a bindable property, so host pages can set it
 * by data binding.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class TierBadgeView : ContentView
    {
        /// <summary>
        /// An unset badge starts with a tier whose category is None. The binding is one-way, and
        /// the two nulls add no validation or change callback.
        /// </summary>
        public static readonly BindableProperty TierProperty =
            BindableProperty.Create(nameof(Tier),
                typeof(OwnerTier),
                typeof(TierBadgeView),
                new OwnerTier
                {
                    TierCategory = TierCategory.None
                },
                BindingMode.OneWay,
                null,
                null);
        
        public OwnerTier Tier
        {
            get => (OwnerTier)GetValue(TierProperty);
            set => SetValue(TierProperty, value);
        }

        public TierBadgeView()
        {
            // Loads the compiled XAML markup for this view.
            InitializeComponent();
        }
    }
}
