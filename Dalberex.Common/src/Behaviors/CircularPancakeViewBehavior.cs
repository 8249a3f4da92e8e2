/*
 * Keeps a PancakeView circular by recomputing its corner radius whenever its width or height
 * changes. The handler relies on the base class having set AssociatedObject before it subscribes,
 * and it unsubscribes on detach.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Dalberex.Common.Behaviors
{
    public sealed class CircularPancakeViewBehavior : BehaviorBase<PancakeView>
    {
        private void PancakeView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, VisualElement.WidthProperty.PropertyName, StringComparison.Ordinal) ||
                string.Equals(e.PropertyName, VisualElement.HeightProperty.PropertyName, StringComparison.Ordinal))
            {
                // Half the smaller side: 80 wide by 60 high gives radius 30, so a square becomes a
                // circle and a rectangle gets fully rounded ends.
                AssociatedObject.CornerRadius = Math.Min(AssociatedObject.Width / 2, AssociatedObject.Height / 2);
            }
        }

        protected override void OnAttachedTo(PancakeView bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.PropertyChanged += PancakeView_PropertyChanged;
        }

        protected override void OnDetachingFrom(PancakeView bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.PropertyChanged -= PancakeView_PropertyChanged;
        }
    }
}
