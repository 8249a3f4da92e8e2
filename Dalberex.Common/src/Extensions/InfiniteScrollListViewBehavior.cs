/*
 * Executes a bindable load-more command when a ListView shows its last item. The ItemAppearing
 * handler is added on attach and removed on detach. Each time an item appears, the handler
 * compares it with the final element of ItemsSource and runs LoadMoreCommand only if
 * CanExecute(null) returns true.
 */
using System.Linq;
using System.Windows.Input;
using Dalberex.Common.Behaviors;
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public class InfiniteScrollListViewBehavior : BehaviorBase<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScrollListViewBehavior));

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            // Removing the handler keeps a detached list from still running the command.
            bindable.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(bindable);
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The source is copied in full each time an item appears, so the cost grows with list
            // length. A null list, null source or empty source leads to no action.
            var items = AssociatedObject?.ItemsSource?.Cast<object>().ToList();
            if (items?.Count > 0 && Equals(e.Item, items[items.Count - 1]) && LoadMoreCommand?.CanExecute(null) == true)
            {
                LoadMoreCommand.Execute(null);
            }
        }
    }
}
