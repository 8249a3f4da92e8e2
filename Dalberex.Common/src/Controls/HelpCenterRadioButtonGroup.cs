/*
 * Builds a single-choice group of CustomCheckbox boxes inside a Xamarin.Forms Grid from a bound
 * list, placing them left to right in rows of Columns cells. Setting ItemsSource rebuilds every
 * box and reads each item's title, subtitle and second title by reflection, using the property
 * names held in ItemDisplayBinding, SubText and VehicleText. Those names and Columns are read only
 * during that rebuild, so they must be set before ItemsSource to take effect. When a box reports
 * it was checked, the others are unchecked, SelectedIndex is updated and CheckedChanged is raised;
 * changing the theme swaps the image pair and repaints existing boxes.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Dalberex.Common.Enums;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed class HelpCenterRadioButtonGroup : Grid
    {
        /// <summary>
        /// Holds the boxes created by the last rebuild, in source order, so a box's Index equals
        /// its position here.
        /// </summary>
        public ObservableCollection<CustomCheckbox> Items;

        public HelpCenterRadioButtonGroup()
        {
            Items = new ObservableCollection<CustomCheckbox>();
        }

        public static readonly BindableProperty RadioGroupThemeProperty =
            BindableProperty.Create(nameof(RadioGroupTheme), typeof(RadioGroupTheme), typeof(HelpCenterRadioButtonGroup), RadioGroupTheme.Colored, propertyChanged: OnRadioGroupThemeChanged);

        /// <summary>
        /// Only Colored selects the colored images; every other theme value selects the white pair.
        /// This overwrites SelectedImage and DeselectedImage, so images assigned earlier are
        /// replaced. Each box is then repainted by comparing its Index with SelectedIndex.
        /// </summary>
        private static void OnRadioGroupThemeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is HelpCenterRadioButtonGroup control))
            {
                return;
            }

            var colored = (RadioGroupTheme)newValue == RadioGroupTheme.Colored;
            control.SelectedImage = colored ? SelectedColored : SelectedGrayscale;
            control.DeselectedImage = colored ? DeselectedColored : DeselectedGrayscale;
            foreach (var item in control.Items)
            {
                item.ImageSource = item.Index == control.SelectedIndex ? control.SelectedImage : control.DeselectedImage;
            }
        }
        
        public RadioGroupTheme RadioGroupTheme
        {
            get => (RadioGroupTheme)GetValue(RadioGroupThemeProperty);
            set => SetValue(RadioGroupThemeProperty, value);
        }

        /// <summary>
        /// Static image sources are shared by every instance of the group.
        /// </summary>
        private static readonly ImageSource SelectedColored = ImageSource.FromFile("radio_button_on.png");

        public static readonly BindableProperty SelectedImageProperty =
            BindableProperty.Create(nameof(SelectedImage), typeof(ImageSource), typeof(HelpCenterRadioButtonGroup), SelectedColored);

        public ImageSource SelectedImage
        {
            get => (ImageSource)GetValue(SelectedImageProperty);
            set => SetValue(SelectedImageProperty, value);
        }
        
        private static readonly ImageSource DeselectedColored = ImageSource.FromFile("radio_button_off.png");
        
        public static readonly BindableProperty DeselectedImageProperty =
            BindableProperty.Create(nameof(DeselectedImage), typeof(ImageSource), typeof(HelpCenterRadioButtonGroup), DeselectedColored);
        
        public ImageSource DeselectedImage
        {
            get => (ImageSource)GetValue(DeselectedImageProperty);
            set => SetValue(DeselectedImageProperty, value);
        }

        /// <summary>
        /// Divisor for placing boxes during a rebuild, so it must be at least 1; with 3 columns,
        /// item 4 lands in column 1, row 1.
        /// </summary>
        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns), typeof(int), typeof(HelpCenterRadioButtonGroup), 1);
        
        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// Holds the name of a property on each source item, not a Binding; its default reads a
        /// property called Name. A blank value leaves the box text null.
        /// </summary>
        public static readonly BindableProperty ItemDisplayBindingProperty =
            BindableProperty.Create(nameof(ItemDisplayBinding), typeof(string), typeof(HelpCenterRadioButtonGroup),
                "Name");

        public string ItemDisplayBinding
        {
            get => (string)GetValue(ItemDisplayBindingProperty);
            set => SetValue(ItemDisplayBindingProperty, value);
        }

        /// <summary>
        /// Like ItemDisplayBinding, this is a property name on each item; the empty default makes
        /// every SecondTitle null.
        /// </summary>
        public static readonly BindableProperty VehicleTextProperty =
            BindableProperty.Create(nameof(VehicleText), typeof(string), typeof(HelpCenterRadioButtonGroup), string.Empty);
        
        public string VehicleText
        {
            get => (string)GetValue(VehicleTextProperty);
            set => SetValue(VehicleTextProperty, value);
        }

        /// <summary>
        /// Names the item property copied into each box's SubText; the empty default leaves SubText
        /// null.
        /// </summary>
        public static readonly BindableProperty SubTextProperty =
            BindableProperty.Create(nameof(SubText), typeof(string), typeof(HelpCenterRadioButtonGroup), string.Empty);
        
        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }

        private static readonly ImageSource SelectedGrayscale = ImageSource.FromFile("radio_button_on_white.png");
        private static readonly ImageSource DeselectedGrayscale = ImageSource.FromFile("radio_button_off_white.png");
        
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(HelpCenterRadioButtonGroup), null, BindingMode.TwoWay, null, OnItemsSourceChanged);

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(HelpCenterRadioButtonGroup), -1, BindingMode.TwoWay, null, OnSelectedIndexChanged);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Handlers are detached before clearing so that discarded boxes no longer update this
        /// group. New boxes all start with the deselected image, whatever SelectedIndex currently
        /// holds.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is HelpCenterRadioButtonGroup control))
            {
                return;
            }

            foreach (var item in control.Items)
            {
                item.CheckedChanged -= control.OnCheckedChanged;
            }

            control.Items.Clear();
            control.Children.Clear();
            var count = 0;

            if (control.ItemsSource == null)
            {
                return;
            }

            foreach (var item in control.ItemsSource)
            {
                // A null item or an unknown property name yields null text. A property that exists
                // but is not a string makes the cast throw.
                var itemName = string.IsNullOrWhiteSpace(control.ItemDisplayBinding) ? null : 
                    (string)item?.GetType()?.GetProperty(control.ItemDisplayBinding)?.GetValue(item);
                
                var itemSubText = string.IsNullOrWhiteSpace(control.SubText) ? null :
                    (string)item?.GetType()?.GetProperty(control.SubText)?.GetValue(item);
                
                var itemVehicleText = string.IsNullOrWhiteSpace(control.VehicleText) ? null :
                    (string)item?.GetType()?.GetProperty(control.VehicleText)?.GetValue(item);

                var radioButton = new CustomCheckbox
                {
                    Index = count,
                    Text = itemName,
                    SubText = itemSubText,
                    SecondTitle = itemVehicleText,
                    ImageSource = control.DeselectedImage
                };

                radioButton.CheckedChanged += control.OnCheckedChanged;
                control.Items.Add(radioButton);
                // Grid position is column count % Columns and row count / Columns; with Columns 2,
                // the fourth item (count 3) goes to column 1, row 1.
                control.Children.Add(radioButton, count % control.Columns, count / control.Columns);

                // checked makes an overflow of the counter throw instead of wrapping.
                count = checked(count + 1);
            }
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // -1 is the default meaning no selection, and setting it leaves every box as it is.
            if ((int)newValue == -1) return;

            if (!(bindable is HelpCenterRadioButtonGroup control))
            {
                return;
            }

            // Matches by Index, so an index with no box checks nothing.
            var radioButton = control.Items.Where(i => i.Index == control.SelectedIndex);
            foreach (var i in radioButton)
            {
                i.Checked = true;
            }
        }

        /// <summary>
        /// Raised with the sender set to the chosen box and the argument set to its Index.
        /// </summary>
        public event EventHandler<int> CheckedChanged;
        /// <summary>
        /// Only events reporting a box as checked are handled. With boxes 0 to 2 and box 2 checked,
        /// boxes 0 and 1 are unchecked and get the deselected image, SelectedIndex becomes 2, box 2
        /// gets the selected image and the event fires once with 2.
        /// </summary>
        private void OnCheckedChanged(object sender, bool e)
        {
            if (!(sender is CustomCheckbox button))
            {
                return;
            }

            if (! e)
            {
                return;
            }

            foreach (var item in Items)
            {
                if (!button.Index.Equals(item.Index))
                {
                    // Unchecked boxes may report back with a false value, and those calls return
                    // early above.
                    item.Checked = false;
                    item.ImageSource = DeselectedImage;
                    continue;
                }
                
                // Setting SelectedIndex triggers OnSelectedIndexChanged, which sets Checked on
                // this same box.
                SelectedIndex = button.Index;
                item.ImageSource = SelectedImage;
                CheckedChanged?.Invoke(sender, item.Index);
            }
        }
    }
}
