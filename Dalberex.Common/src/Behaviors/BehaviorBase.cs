/*
 * Base behavior that remembers the element it is attached to and copies that element's
 * BindingContext onto itself, so bindings declared on a derived behavior resolve against the same
 * data as the element. Detaching unhooks the event and clears both references.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        protected virtual T AssociatedObject { get; set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);

            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;
            // Keeps the behavior's context in step when the element's context is replaced after
            // attachment.
            bindable.BindingContextChanged += OnAssociatedObjectBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.BindingContextChanged -= OnAssociatedObjectBindingContextChanged;
            BindingContext = null;
            AssociatedObject = null;
        }

        private void OnAssociatedObjectBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
