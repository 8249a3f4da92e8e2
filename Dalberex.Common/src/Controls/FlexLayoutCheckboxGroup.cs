/*
 * Wraps a CustomCheckboxGroup and forwards ItemsSource and SelectedItems to it through bindings
 * whose source is this control. SelectedItems is bound two-way at both levels, so selections made
 * inside the group can flow back to whatever binds this control. LabelStyle is relayed directly to
 * the inner group.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class FlexLayoutCheckboxGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(FlexLayoutCheckboxGroup));

        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<bool>), typeof(FlexLayoutCheckboxGroup), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns), typeof(int), typeof(FlexLayoutCheckboxGroup), 1);

        private readonly CustomCheckboxGroup _group = new CustomCheckboxGroup();

        public FlexLayoutCheckboxGroup()
        {
            // Using source: this makes these bindings independent of the BindingContext the inner
            // group inherits.
            _group.SetBinding(CustomCheckboxGroup.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
            // Declared TwoWay explicitly so writes from the inner group reach this property and,
            // through its default TwoWay mode, the outer binding.
            _group.SetBinding(CustomCheckboxGroup.SelectedItemsProperty, new Binding(nameof(SelectedItems), BindingMode.TwoWay, source: this));
            Content = _group;
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<bool> SelectedItems
        {
            get => (ObservableCollection<bool>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// A plain CLR property, not bindable; it reads and writes the inner group's style
        /// directly.
        /// </summary>
        public Style LabelStyle
        {
            get => _group.LabelStyle;
            set => _group.LabelStyle = value;
        }
    }
}
