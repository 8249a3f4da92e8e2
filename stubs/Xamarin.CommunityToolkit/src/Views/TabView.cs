// Stand-in for Xamarin.CommunityToolkit 1.x: TabView and TabViewItem; tapping a tab selects it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// TabView shows only its strip of tab labels in TabItems order, and tapping a tab sets
    /// SelectedIndex, which marks that item selected; unlike the toolkit, no selected tab's content
    /// is shown and no SelectionChanged event is raised.
    /// </summary>
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    public enum TabIndicatorPlacement
    {
        Top,
        Center,
        Bottom
    }

    [ContentProperty(nameof(TabItems))]
    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        /// <summary>
        /// Placement, strip and indicator settings are stored only and never change the layout,
        /// unlike in the toolkit.
        /// </summary>
        public static readonly BindableProperty TabStripPlacementProperty =
            BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top);

        public static readonly BindableProperty TabStripBackgroundColorProperty =
            BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default);

        public static readonly BindableProperty TabStripHeightProperty =
            BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48d);

        public static readonly BindableProperty TabIndicatorColorProperty =
            BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default);

        public static readonly BindableProperty TabIndicatorHeightProperty =
            BindableProperty.Create(nameof(TabIndicatorHeight), typeof(double), typeof(TabView), 2d);

        public static readonly BindableProperty TabIndicatorPlacementProperty =
            BindableProperty.Create(nameof(TabIndicatorPlacement), typeof(TabIndicatorPlacement), typeof(TabView), TabIndicatorPlacement.Bottom);

        private readonly StackLayout _tabStrip = new StackLayout { Orientation = StackOrientation.Horizontal };

        public TabView()
        {
            TabItems = new ObservableCollection<TabViewItem>();
            TabItems.CollectionChanged += OnTabItemsChanged;
            Content = _tabStrip;
        }

        public ObservableCollection<TabViewItem> TabItems { get; }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        public Color TabStripBackgroundColor
        {
            get => (Color)GetValue(TabStripBackgroundColorProperty);
            set => SetValue(TabStripBackgroundColorProperty, value);
        }

        public double TabStripHeight
        {
            get => (double)GetValue(TabStripHeightProperty);
            set => SetValue(TabStripHeightProperty, value);
        }

        public Color TabIndicatorColor
        {
            get => (Color)GetValue(TabIndicatorColorProperty);
            set => SetValue(TabIndicatorColorProperty, value);
        }

        public double TabIndicatorHeight
        {
            get => (double)GetValue(TabIndicatorHeightProperty);
            set => SetValue(TabIndicatorHeightProperty, value);
        }

        public TabIndicatorPlacement TabIndicatorPlacement
        {
            get => (TabIndicatorPlacement)GetValue(TabIndicatorPlacementProperty);
            set => SetValue(TabIndicatorPlacementProperty, value);
        }

        private void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _tabStrip.Children.Clear();
            foreach (var item in TabItems)
            {
                item.Owner = this;
                _tabStrip.Children.Add(item);
            }

            if (SelectedIndex < 0 && TabItems.Count > 0)
            {
                SelectedIndex = 0;
            }

            UpdateSelection();
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((TabView)bindable).UpdateSelection();

        private void UpdateSelection()
        {
            for (var index = 0; index < TabItems.Count; index++)
            {
                TabItems[index].IsSelected = index == SelectedIndex;
            }
        }
    }

    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TextColorSelectedProperty =
            BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(TabViewItem));

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabViewItem), 14d);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false, propertyChanged: OnLookChanged);

        private readonly Label _label = new Label();

        public TabViewItem()
        {
            _label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            _label.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            _label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            _label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(FontAttributes), source: this));
            // The label fills Content, so setting an item's Content replaces the label; in the
            // toolkit an item's Content is the view shown when its tab is selected.
            Content = _label;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                if (Owner != null)
                {
                    Owner.SelectedIndex = Owner.TabItems.IndexOf(this);
                }
            };
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color TextColorSelected
        {
            get => (Color)GetValue(TextColorSelectedProperty);
            set => SetValue(TextColorSelectedProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        internal TabView Owner { get; set; }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (TabViewItem)bindable;
            item._label.TextColor = item.IsSelected ? item.TextColorSelected : item.TextColor;
        }
    }
}
