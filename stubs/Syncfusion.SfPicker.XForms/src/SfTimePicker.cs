// Stand-in for Syncfusion.SfPicker.XForms: SfTimePicker as a Xamarin.Forms TimePicker (Time binds both ways) with the picker's look settings.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    /// <summary>
    /// As a Xamarin.Forms TimePicker it opens the platform's own time dialog, and every property
    /// declared below is only stored: MinuteInterval doesn't limit the minutes, PickerMode.Dialog
    /// opens no pop-up of its own, EnableLooping doesn't wrap, and the sizes, colours, fonts and
    /// headers change nothing, unlike Syncfusion's SfTimePicker, which draws its own scrolling
    /// columns with them.
    /// </summary>
    public class SfTimePicker : TimePicker
    {
        public static readonly BindableProperty PickerModeProperty = Create(nameof(PickerMode), typeof(PickerMode), PickerMode.Default);

        public static readonly BindableProperty MinuteIntervalProperty = Create(nameof(MinuteInterval), typeof(int), 1);

        public static readonly BindableProperty EnableLoopingProperty = Create(nameof(EnableLooping), typeof(bool), false);

        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), typeof(Color), Color.Default);

        public static readonly BindableProperty PickerHeightProperty = Create(nameof(PickerHeight), typeof(double), 400d);

        public static readonly BindableProperty PickerWidthProperty = Create(nameof(PickerWidth), typeof(double), 300d);

        public static readonly BindableProperty ShowHeaderProperty = Create(nameof(ShowHeader), typeof(bool), true);

        public static readonly BindableProperty ShowColumnHeaderProperty = Create(nameof(ShowColumnHeader), typeof(bool), false);

        public static readonly BindableProperty SelectedItemFontSizeProperty = Create(nameof(SelectedItemFontSize), typeof(double), 16d);

        public static readonly BindableProperty UnselectedItemFontSizeProperty = Create(nameof(UnselectedItemFontSize), typeof(double), 16d);

        public static readonly BindableProperty SelectedItemFontFamilyProperty = Create(nameof(SelectedItemFontFamily), typeof(string), null);

        public static readonly BindableProperty UnselectedItemFontFamilyProperty = Create(nameof(UnselectedItemFontFamily), typeof(string), null);

        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), typeof(Color), Color.Default);

        public static readonly BindableProperty SelectedItemTextColorProperty = Create(nameof(SelectedItemTextColor), typeof(Color), Color.Default);

        public static readonly BindableProperty UnselectedItemTextColorProperty = Create(nameof(UnselectedItemTextColor), typeof(Color), Color.Default);

        public PickerMode PickerMode
        {
            get => (PickerMode)GetValue(PickerModeProperty);
            set => SetValue(PickerModeProperty, value);
        }

        public int MinuteInterval
        {
            get => (int)GetValue(MinuteIntervalProperty);
            set => SetValue(MinuteIntervalProperty, value);
        }

        public bool EnableLooping
        {
            get => (bool)GetValue(EnableLoopingProperty);
            set => SetValue(EnableLoopingProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double PickerHeight
        {
            get => (double)GetValue(PickerHeightProperty);
            set => SetValue(PickerHeightProperty, value);
        }

        public double PickerWidth
        {
            get => (double)GetValue(PickerWidthProperty);
            set => SetValue(PickerWidthProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        public bool ShowColumnHeader
        {
            get => (bool)GetValue(ShowColumnHeaderProperty);
            set => SetValue(ShowColumnHeaderProperty, value);
        }

        public double SelectedItemFontSize
        {
            get => (double)GetValue(SelectedItemFontSizeProperty);
            set => SetValue(SelectedItemFontSizeProperty, value);
        }

        public double UnselectedItemFontSize
        {
            get => (double)GetValue(UnselectedItemFontSizeProperty);
            set => SetValue(UnselectedItemFontSizeProperty, value);
        }

        public string SelectedItemFontFamily
        {
            get => (string)GetValue(SelectedItemFontFamilyProperty);
            set => SetValue(SelectedItemFontFamilyProperty, value);
        }

        public string UnselectedItemFontFamily
        {
            get => (string)GetValue(UnselectedItemFontFamilyProperty);
            set => SetValue(UnselectedItemFontFamilyProperty, value);
        }

        public Color SelectionBackgroundColor
        {
            get => (Color)GetValue(SelectionBackgroundColorProperty);
            set => SetValue(SelectionBackgroundColorProperty, value);
        }

        public Color SelectedItemTextColor
        {
            get => (Color)GetValue(SelectedItemTextColorProperty);
            set => SetValue(SelectedItemTextColorProperty, value);
        }

        public Color UnselectedItemTextColor
        {
            get => (Color)GetValue(UnselectedItemTextColorProperty);
            set => SetValue(UnselectedItemTextColorProperty, value);
        }

        private static BindableProperty Create(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(SfTimePicker), defaultValue);
    }
}
