/*
 * Adds three bindable properties to the header: a bottom-shadow flag, plus the title's font size
 * and horizontal alignment. The size and alignment callbacks push each new value straight onto
 * TitleLabel.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed partial class CustomContentHeader
    {
        /// <summary>
        /// Has no change callback, so setting it only stores the value for bindings or styles to
        /// read.
        /// </summary>
        public static readonly BindableProperty HasBottomShadowProperty =
            BindableProperty.Create(nameof(HasBottomShadow), typeof(bool), typeof(CustomContentHeader), false);

        public static readonly BindableProperty HeaderTitleFontSizeProperty =
            BindableProperty.Create(nameof(HeaderTitleFontSize), typeof(double), typeof(CustomContentHeader), -1d,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // The default is -1, and only positive sizes are applied. Setting 0 or a
                    // negative value later leaves the label at its last applied size rather than
                    // restoring a default.
                    if ((double)newValue > 0)
                    {
                        ((CustomContentHeader)bindable).TitleLabel.FontSize = (double)newValue;
                    }
                });

        public static readonly BindableProperty HeaderTitleAlignmentProperty =
            BindableProperty.Create(nameof(HeaderTitleAlignment), typeof(LayoutOptions), typeof(CustomContentHeader), LayoutOptions.Start,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomContentHeader)bindable).TitleLabel.HorizontalOptions = (LayoutOptions)newValue);

        public bool HasBottomShadow
        {
            get => (bool)GetValue(HasBottomShadowProperty);
            set => SetValue(HasBottomShadowProperty, value);
        }

        public double HeaderTitleFontSize
        {
            get => (double)GetValue(HeaderTitleFontSizeProperty);
            set => SetValue(HeaderTitleFontSizeProperty, value);
        }

        public LayoutOptions HeaderTitleAlignment
        {
            get => (LayoutOptions)GetValue(HeaderTitleAlignmentProperty);
            set => SetValue(HeaderTitleAlignmentProperty, value);
        }
    }
}
