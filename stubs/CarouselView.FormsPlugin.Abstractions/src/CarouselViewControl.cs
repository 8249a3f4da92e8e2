// Stand-in for CarouselView.FormsPlugin 5.2: CarouselViewControl shows the templated view of the item at Position.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Only the current item's templated view is built and put in Content, so nothing here swipes
    /// or animates between pages as the plugin's native renderers do. Position changes only through
    /// code, a binding or SelectedItem.
    /// </summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), propertyChanged: OnShownItemChanged);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: OnPositionChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselViewControl), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        /// <summary>
        /// ShowIndicators, ShowArrows, InterPageSpacing, Orientation, InfiniteScrolling and
        /// IsSwipeEnabled are only stored, and nothing in this stub reads them, whereas the plugin
        /// applies them to how its pages are drawn and scrolled.
        /// </summary>
        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty ShowArrowsProperty =
            BindableProperty.Create(nameof(ShowArrows), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty InterPageSpacingProperty =
            BindableProperty.Create(nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);

        public static readonly BindableProperty InfiniteScrollingProperty =
            BindableProperty.Create(nameof(InfiniteScrolling), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);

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

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)GetValue(ShowIndicatorsProperty);
            set => SetValue(ShowIndicatorsProperty, value);
        }

        public bool ShowArrows
        {
            get => (bool)GetValue(ShowArrowsProperty);
            set => SetValue(ShowArrowsProperty, value);
        }

        public int InterPageSpacing
        {
            get => (int)GetValue(InterPageSpacingProperty);
            set => SetValue(InterPageSpacingProperty, value);
        }

        public CarouselViewOrientation Orientation
        {
            get => (CarouselViewOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public bool InfiniteScrolling
        {
            get => (bool)GetValue(InfiniteScrollingProperty);
            set => SetValue(InfiniteScrollingProperty, value);
        }

        public bool IsSwipeEnabled
        {
            get => (bool)GetValue(IsSwipeEnabledProperty);
            set => SetValue(IsSwipeEnabledProperty, value);
        }

        private object[] Items => ItemsSource?.Cast<object>().ToArray() ?? new object[0];

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= carousel.OnItemsChanged;
            }

            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += carousel.OnItemsChanged;
            }

            carousel.ShowCurrent();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCurrent();

        private static void OnShownItemChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((CarouselViewControl)bindable).ShowCurrent();

        private static void OnPositionChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((CarouselViewControl)bindable).ShowCurrent();

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            var index = System.Array.IndexOf(carousel.Items, newValue);
            if (index >= 0 && index != carousel.Position)
            {
                carousel.Position = index;
            }
        }

        private void ShowCurrent()
        {
            var items = Items;
            if (items.Length == 0)
            {
                Content = null;
                return;
            }

            if (Position < 0 || Position >= items.Length)
            {
                Position = System.Math.Max(0, System.Math.Min(Position, items.Length - 1));
                return;
            }

            var item = items[Position];
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            if (template?.CreateContent() is View view)
            {
                view.BindingContext = item;
                Content = view;
            }

            if (!Equals(SelectedItem, item))
            {
                SelectedItem = item;
            }
        }
    }
}
