/*
 * Wraps a Picker that shows each item's Name property as the entry text. ItemsSource and
 * SelectedItem are pushed into the picker by property-changed callbacks. A picker selection change
 * copies the choice back into SelectedItem and then runs two optional commands. Placeholder reads
 * and writes the picker's title directly instead of using a bindable property.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views
{
    public sealed class CustomFramePicker : ContentView
    {
        /// <summary>
        /// Each new list object is handed straight to the inner picker.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CustomFramePicker), propertyChanged: (bindable, _, value) => ((CustomFramePicker)bindable)._picker.ItemsSource = (IList)value);

        /// <summary>
        /// The callback and the picker handler feed each other: setting SelectedItem selects it in
        /// the picker, and the picker writes the same item back. BindableObject skips the callback
        /// when the value is unchanged, which ends the round trip.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CustomFramePicker), null, BindingMode.TwoWay, propertyChanged: (bindable, _, value) => ((CustomFramePicker)bindable)._picker.SelectedItem = value);

        public static readonly BindableProperty SelectedIndexChangedProperty =
            BindableProperty.Create(nameof(SelectedIndexChanged), typeof(ICommand), typeof(CustomFramePicker));

        public static readonly BindableProperty IsEmptyCommandProperty =
            BindableProperty.Create(nameof(IsEmptyCommand), typeof(ICommand), typeof(CustomFramePicker));

        public static readonly BindableProperty UnderLineColorProperty =
            BindableProperty.Create(nameof(UnderLineColor), typeof(Color), typeof(CustomFramePicker), Color.Default);

        public static readonly BindableProperty HasTitleImageProperty =
            BindableProperty.Create(nameof(HasTitleImage), typeof(bool), typeof(CustomFramePicker), false);

        public static readonly BindableProperty HasDownImageProperty =
            BindableProperty.Create(nameof(HasDownImage), typeof(bool), typeof(CustomFramePicker), false);

        public static readonly BindableProperty ArrowColorProperty =
            BindableProperty.Create(nameof(ArrowColor), typeof(Color), typeof(CustomFramePicker), Color.Default);

        /// <summary>
        /// Items are expected to expose a Name property, because that path is what the picker
        /// displays.
        /// </summary>
        private readonly Picker _picker = new Picker { ItemDisplayBinding = new Binding("Name") };

        public CustomFramePicker()
        {
            // SelectedItem is set first, so when the commands run (both with a null parameter) a
            // TwoWay binding has already handed the new item to the source.
            _picker.SelectedIndexChanged += (_, __) =>
            {
                SelectedItem = _picker.SelectedItem;
                SelectedIndexChanged?.Execute(null);
                IsEmptyCommand?.Execute(null);
            };
            Content = _picker;
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand SelectedIndexChanged
        {
            get => (ICommand)GetValue(SelectedIndexChangedProperty);
            set => SetValue(SelectedIndexChangedProperty, value);
        }

        public ICommand IsEmptyCommand
        {
            get => (ICommand)GetValue(IsEmptyCommandProperty);
            set => SetValue(IsEmptyCommandProperty, value);
        }

        public Color UnderLineColor
        {
            get => (Color)GetValue(UnderLineColorProperty);
            set => SetValue(UnderLineColorProperty, value);
        }

        public bool HasTitleImage
        {
            get => (bool)GetValue(HasTitleImageProperty);
            set => SetValue(HasTitleImageProperty, value);
        }

        public bool HasDownImage
        {
            get => (bool)GetValue(HasDownImageProperty);
            set => SetValue(HasDownImageProperty, value);
        }

        public Color ArrowColor
        {
            get => (Color)GetValue(ArrowColorProperty);
            set => SetValue(ArrowColorProperty, value);
        }

        public Style PlaceholderStyle { get; set; }

        public Style TitleStyle { get; set; }

        /// <summary>
        /// This is a plain property rather than a bindable one, so it can be set as a literal in
        /// XAML but cannot be a binding target.
        /// </summary>
        public string Placeholder
        {
            get => _picker.Title;
            set => _picker.Title = value;
        }
    }
}
