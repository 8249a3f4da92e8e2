/*
 * A Grid that creates one child per ItemsSource item from ItemTemplate, or from the template a
 * DataTemplateSelector picks for that item. Each child gets its item as BindingContext and is
 * placed in a cell computed from its index. Any property change clears and rebuilds all children,
 * and nothing is shown until both ItemsSource and ItemTemplate are set. Only property changes
 * trigger a rebuild; items added to an existing collection are not picked up.
 */
using System.Collections;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class RepeaterView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), propertyChanged: OnChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), propertyChanged: OnChanged);

        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns), typeof(int), typeof(RepeaterView), 1, propertyChanged: OnChanged);

        public static readonly BindableProperty RowsProperty =
            BindableProperty.Create(nameof(Rows), typeof(int), typeof(RepeaterView), 1, propertyChanged: OnChanged);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(RepeaterView), StackOrientation.Horizontal, propertyChanged: OnChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public int Rows
        {
            get => (int)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (RepeaterView)bindable;
            view.Children.Clear();
            if (view.ItemsSource == null || view.ItemTemplate == null)
            {
                return;
            }

            // Values below 1 are treated as 1, which keeps the divisions and remainders below from
            // dividing by zero.
            var columns = System.Math.Max(1, view.Columns);
            var rows = System.Math.Max(1, view.Rows);
            var index = 0;
            foreach (var item in view.ItemsSource)
            {
                // A selector is asked again for each item, so different items may use different
                // templates.
                var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                if (template.CreateContent() is View child)
                {
                    child.BindingContext = item;
                    var vertical = view.Orientation == StackOrientation.Vertical;
                    // Horizontal fills rows left to right and wraps after Columns items: with
                    // Columns 3, index 4 goes to column 1, row 1. Vertical fills columns top to
                    // bottom and wraps after Rows items: with Rows 2, index 3 goes to column 1,
                    // row 1. Rows is only used when vertical, and Columns only when horizontal.
                    view.Children.Add(child, vertical ? index / rows : index % columns, vertical ? index % rows : index / columns);
                }

                // The index advances even when the template yields no View, so that item leaves an
                // empty cell in the sequence.
                index++;
            }
        }
    }
}
