/*
 * Draws a round profile image inside a progress ring, with a tier badge label placed on the ring
 * at the angle given by Progress. Changes to TierCategory recolour the badge and reposition the
 * label. Changes to Progress, or to the label's own width or height, reposition it.
 * SetLabelPosition grows the layout by the label's size, so the label can sit half outside the
 * ring without being clipped.
 */
using System;
using System.ComponentModel;
using Dalberex.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BadgedAvatar : AbsoluteLayout
    {
        private const int RingWidth = 3;
        private const int ImageWidth = 96;
        /// <summary>
        /// Distance from the image centre to the middle of the ring stroke: 96 / 2 + 3 / 2.0 =
        /// 49.5.
        /// </summary>
        private const double Radius = ImageWidth / 2 + RingWidth / 2.0;

        public static readonly BindableProperty ProfileImageProperty =
            BindableProperty.Create(nameof(ProfileImage), typeof(ImageSource), typeof(BadgedAvatar), default(ImageSource));

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(BadgedAvatar), Color.Default, BindingMode.TwoWay);

        public static readonly BindableProperty TierCategoryProperty =
            BindableProperty.Create(nameof(TierCategory), typeof(TierCategory), typeof(BadgedAvatar), Enums.TierCategory.None,
                propertyChanged: OnTierCategoryPropertyChanged);

        /// <summary>
        /// Fraction of a full turn. 0 puts the label at the top, and 0.25 puts it on the right.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(BadgedAvatar), default(double), propertyChanged: OnProgressPropertyChanged);

        public ImageSource ProfileImage
        {
            get => (ImageSource) GetValue(ProfileImageProperty);
            set => SetValue(ProfileImageProperty, value);
        }

        public Color BadgeColor
        {
            get => (Color) GetValue(BadgeColorProperty);
            set => SetValue(BadgeColorProperty, value);
        }

        public Enums.TierCategory TierCategory
        {
            get => (Enums.TierCategory)GetValue(TierCategoryProperty);
            set => SetValue(TierCategoryProperty, value);
        }

        public double Progress
        {
            get => (double) GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public BadgedAvatar()
        {
            InitializeComponent();

            // Starting layout, used until the label has a measured size: a 99-unit ring at the
            // origin with the 96-unit image inset by the ring width.
            AbsoluteLayout.SetLayoutBounds(ProfileImageView, new Rectangle(RingWidth, RingWidth, ImageWidth, ImageWidth));
            AbsoluteLayout.SetLayoutFlags(ProfileImageView, AbsoluteLayoutFlags.None);

            AbsoluteLayout.SetLayoutBounds(ProgressRingView, new Rectangle(0, 0, ImageWidth + RingWidth, ImageWidth + RingWidth));
            AbsoluteLayout.SetLayoutFlags(ProgressRingView, AbsoluteLayoutFlags.None);

            // The label is auto-sized, so its position is recomputed once it is measured and
            // whenever its size changes.
            LabelPancakeView.PropertyChanged += View_PropertyChanged;
        }

        private static void OnTierCategoryPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BadgedAvatar view)
            {
                // Restyling can change the badge text's size, so the position is refreshed too.
                view.StyleBadge();
                view.SetLabelPosition();
            }
        }

        private static void OnProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BadgedAvatar view)
            {
                view.SetLabelPosition();
            }
        }

        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, WidthProperty.PropertyName)
                || string.Equals(e.PropertyName, HeightProperty.PropertyName))
            {
                SetLabelPosition();
            }
        }

        private void SetLabelPosition()
        {
            // Before the label is measured its Width and Height are -1, which gives 2 here, so the
            // check below skips positioning.
            var elementSize = Math.Max(LabelPancakeView.Width + RingWidth, LabelPancakeView.Height + RingWidth);

            if (elementSize > RingWidth)
            {
                // The layout grows by the label size so a label centred on the ring edge stays
                // inside the bounds.
                var ringViewSize = elementSize + RingWidth + ImageWidth;

                // Both views shift by half the label size. The image is inset 3 units more than
                // the ring, which centres it inside the 3-unit stroke.
                AbsoluteLayout.SetLayoutBounds(ProfileImageView, new Rectangle(
                    elementSize / 2 + RingWidth / 2.0,
                    elementSize / 2 + RingWidth / 2.0,
                    ImageWidth, ImageWidth));
                AbsoluteLayout.SetLayoutFlags(ProfileImageView, AbsoluteLayoutFlags.None);

                AbsoluteLayout.SetLayoutBounds(ProgressRingView, new Rectangle(
                    elementSize / 2 - RingWidth / 2.0,
                    elementSize / 2 - RingWidth / 2.0,
                    ImageWidth + RingWidth, ImageWidth + RingWidth));
                AbsoluteLayout.SetLayoutFlags(ProgressRingView, AbsoluteLayoutFlags.None);

                // Simplifies to 2π·Progress − π/2. Screen y grows downward, so the label moves
                // clockwise from the top as Progress rises.
                var angle = 2 * Math.PI - (1 - Progress) * 2 * Math.PI - Math.PI / 2;
                var xCoordinateToImageCenter = Radius * Math.Cos(angle);
                var yCoordinateToImageCenter = Radius * Math.Sin(angle);

                // Example: a 20×20 label gives elementSize 23 and ringViewSize 122, so the image
                // centre is at 61. At Progress 0 the angle is −π/2, which gives (61, 11.5) and a
                // label origin of (51, 1.5).
                var xCoordinate = ringViewSize / 2 + xCoordinateToImageCenter;
                var yCoordinate = ringViewSize / 2 + yCoordinateToImageCenter;

                // Subtracting half the label size centres it on the computed point on the ring.
                AbsoluteLayout.SetLayoutBounds(LabelPancakeView, new Rectangle(
                    xCoordinate - LabelPancakeView.Width / 2,
                    yCoordinate - LabelPancakeView.Height / 2,
                    AbsoluteLayout.AutoSize,
                    AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(LabelPancakeView, AbsoluteLayoutFlags.None);
            }
        }

        private void StyleBadge()
        {
            // Each known tier uses the application resource of the same name. Any other value,
            // including None, hides the badge colour with Transparent.
            switch (TierCategory)
            {
                case Enums.TierCategory.Bronze:
                    BadgeColor = (Color)Application.Current.Resources["Bronze"];
                    break;
                case Enums.TierCategory.Silver:
                    BadgeColor = (Color)Application.Current.Resources["Silver"];
                    break;
                case Enums.TierCategory.Gold:
                    BadgeColor = (Color)Application.Current.Resources["Gold"];
                    break;
                case Enums.TierCategory.Platinum:
                    BadgeColor = (Color)Application.Current.Resources["Platinum"];
                    break;
                default:
                    BadgeColor = Color.Transparent;
                    break;
            }
        }
    }
}
