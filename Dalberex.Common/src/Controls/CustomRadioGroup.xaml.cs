/*
 * Builds a single-choice list inside a Grid: each item in ItemsSource becomes a CustomCheckbox
 * whose text fields are read from the item by reflection using configured property names.
 * SelectedIndex is the one shared selection. Setting it from outside re-checks the children, and a
 * child toggled by the user writes it back. The _isChangingChildCheckedFromParent flag stops those
 * two paths from re-entering each other. UpdateImages then swaps every child between the selected
 * and deselected images. Listeners get CheckedChanged only when a user toggle actually moves the
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalberex.Common.Enums;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed class CustomRadioGroup : Grid
    {
        /// <summary>
        /// Raised with the new SelectedIndex, and only from OnCheckedChanged. Setting SelectedIndex
        /// directly never raises it.
        /// </summary>
        public event EventHandler<int>? CheckedChanged;

        /// <summary>
        /// Value of SelectedIndex when no checkbox is checked. It is also the property's default.
        /// </summary>
        private const int UnSelectedIndex = -1;
        /// <summary>
        /// Holds the checkboxes in item order, so a checkbox's position in this list equals its
        /// Index.
        /// </summary>
        private readonly List<CustomCheckbox> _checkboxes = new();
        /// <summary>
        /// True while this control itself sets a child's Checked, so OnCheckedChanged ignores the
        /// resulting child events.
        /// </summary>
        private bool _isChangingChildCheckedFromParent;

        public CustomRadioGroup()
        {
        }


        public static readonly BindableProperty RadioGroupThemeProperty = BindableProperty.Create(
            nameof(RadioGroupTheme),
            typeof(RadioGroupTheme),
            typeof(CustomRadioGroup),
            RadioGroupTheme.Colored,
            BindingMode.TwoWay);

        public RadioGroupTheme RadioGroupTheme
        {
            get => (RadioGroupTheme)GetValue(RadioGroupThemeProperty);
            set => SetValue(RadioGroupThemeProperty, value);
        }

        /// <summary>
        /// A plain property, read only when the checkboxes are built. Changing it later does not
        /// restyle existing children.
        /// </summary>
        public Style LabelStyle { get; set; }

        public static readonly BindableProperty SelectedImageProperty = BindableProperty.Create(
            nameof(SelectedImage),
            typeof(ImageSource),
            typeof(CustomRadioGroup),
            defaultValueCreator: SelectedImageDefaultValueCreator,
            defaultBindingMode: BindingMode.TwoWay);

        public ImageSource SelectedImage
        {
            get => (ImageSource)GetValue(SelectedImageProperty);
            set => SetValue(SelectedImageProperty, value);
        }

        public static readonly BindableProperty DeselectedImageProperty = BindableProperty.Create(
            nameof(DeselectedImage),
            typeof(ImageSource),
            typeof(CustomRadioGroup),
            defaultValueCreator: DeselectedImageDefaultValueCreator,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The returned string converts implicitly to an ImageSource file source. The creator runs
        /// once for each control instance.
        /// </summary>
        private static ImageSource SelectedImageDefaultValueCreator(BindableObject bindable)
        {
            return "radio_button_on.png";
        }

        private static ImageSource DeselectedImageDefaultValueCreator(BindableObject bindable)
        {
            return "radio_button_off.png";
        }

        public ImageSource DeselectedImage
        {
            get => (ImageSource)GetValue(DeselectedImageProperty);
            set => SetValue(DeselectedImageProperty, value);
        }

        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(
            nameof(Columns),
            typeof(int),
            typeof(CustomRadioGroup),
            1,
            BindingMode.TwoWay);

        /// <summary>
        /// Read only while checkboxes are laid out in OnItemsSourceChanged, so it must be set
        /// before ItemsSource to take effect.
        /// </summary>
        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(
            nameof(ItemDisplayBinding),
            typeof(string),
            typeof(CustomRadioGroup),
            "Name",
            BindingMode.TwoWay);

        /// <summary>
        /// Names a property on each item whose string value becomes the checkbox text. A blank name
        /// gives null text.
        /// </summary>
        public string ItemDisplayBinding
        {
            get => (string)GetValue(ItemDisplayBindingProperty);
            set => SetValue(ItemDisplayBindingProperty, value);
        }
        
        public static readonly BindableProperty LogoImageBindingProperty = BindableProperty.Create(
            nameof(LogoImage),
            typeof(string),
            typeof(CustomRadioGroup),
            "Image",
            BindingMode.TwoWay);

        public string LogoImage
        {
            get => (string)GetValue(LogoImageBindingProperty);
            set => SetValue(LogoImageBindingProperty, value);
        }
        
        public static readonly BindableProperty VehicleTextProperty = BindableProperty.Create(
            nameof(VehicleText),
            typeof(string),
            typeof(CustomRadioGroup),
            null,
            BindingMode.TwoWay);

        public string VehicleText
        {
            get => (string)GetValue(VehicleTextProperty);
            set => SetValue(VehicleTextProperty, value);
        }
        
        /// <summary>
        /// Like ItemDisplayBinding, this holds the name of an item property, not the title text
        /// itself.
        /// </summary>
        public static readonly BindableProperty SecondTitleProperty = BindableProperty.Create(
            nameof(SecondTitle),
            typeof(string),
            typeof(CustomRadioGroup),
            "SubTitle",
            BindingMode.TwoWay);

        public string SecondTitle
        {
            get => (string)GetValue(SecondTitleProperty);
            set => SetValue(SecondTitleProperty, value);
        }

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
            nameof(TapCommand),
            typeof(ICommand),
            typeof(CustomRadioGroup),
            null,
            BindingMode.TwoWay);

        
        public static readonly BindableProperty IsUnderLineProperty = BindableProperty.Create(
            nameof(IsUnderLine),
            typeof(bool),
            typeof(CustomRadioGroup),
            null,
            BindingMode.TwoWay);
        
        public bool IsUnderLine
        {
            get => (bool)GetValue(IsUnderLineProperty);
            set => SetValue(IsUnderLineProperty, value);
        }
        
        public static readonly BindableProperty SubTextProperty = BindableProperty.Create(
            nameof(SubText),
            typeof(string),
            typeof(CustomRadioGroup),
            null,
            BindingMode.TwoWay);

        /// <summary>
        /// Holds the name of an item property whose value becomes each checkbox's SubText, not the
        /// text itself.
        /// </summary>
        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IList),
            typeof(CustomRadioGroup),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnItemsSourceChanged);

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Rebuilds all children whenever the items list is replaced. Changes inside the same list
        /// instance do not reach this handler.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is not CustomRadioGroup thisControl)
            {
                return;
            }

            // Detaches the group's handler from the previous checkboxes so discarded children no
            // longer drive the selection.
            if (oldValue != null)
            {
                foreach (var checkbox in thisControl._checkboxes)
                {
                    checkbox.CheckedChanged -= thisControl.OnCheckedChanged;
                }
            }

            // Clears every Grid child, not only checkboxes, before the new set is added.
            thisControl._checkboxes.Clear();
            thisControl.Children.Clear();

            if (newValue is IEnumerable enumerable)
            {
                var counter = 0;
                foreach (var item in enumerable)
                {
                    string? text;
                    // Each lookup follows the same steps: a blank name or a missing property
                    // yields null, and otherwise the item's value is cast to string.
                    if (string.IsNullOrWhiteSpace(thisControl.ItemDisplayBinding))
                    {
                        text = null;
                    }
                    else
                    {
                        text = (string?)item?.GetType()?.GetProperty(thisControl.ItemDisplayBinding)
                            ?.GetValue(item, null);
                    }


                    string? subtext;
                    if (string.IsNullOrWhiteSpace(thisControl.SubText))
                    {
                        subtext = null;
                    }
                    else
                    {
                        
                        subtext = (string?)item?.GetType()?.GetProperty(thisControl.SubText)
                            ?.GetValue(item, null);
                    }
                    
                    
                    // The flag is true only when the item has a property named HasImage holding
                    // the boolean true. Any other case gives false.
                    var hasFawryLogo =  item?.GetType()?.GetProperty("HasImage")
                        ?.GetValue(item, null) is bool pp&& pp;
                    
                    

                    string? secondTitle;
                    if (string.IsNullOrWhiteSpace(thisControl.SecondTitle))
                    {
                        secondTitle = null;
                    }
                    else
                    {
                        
                        secondTitle = (string?)item?.GetType()?.GetProperty(thisControl.SecondTitle)
                            ?.GetValue(item, null);
                    }
                    
              
                    // Every checkbox starts with the deselected image. The selected one is fixed
                    // by the OnSelectedIndexChanged call at the end.
                    var checkbox = new CustomCheckbox
                    {
                        Index = counter,
                        Text = text,
                        SubText = subtext,
                        LabelStyle = thisControl.LabelStyle,
                        ImageSource = thisControl.DeselectedImage,
                        HasFawryLogo = hasFawryLogo,
                        SecondTitle = secondTitle
                      
                    };

                    // These are bindings rather than copied values, so later changes to TapCommand
                    // or IsUnderLine on the group reach every child.
                    checkbox.SetBinding(CustomCheckbox.TapCommandProperty,
                        new Binding(nameof(TapCommand), source: thisControl));

                    checkbox.SetBinding(CustomCheckbox.IsUnderLineProperty,
                        new Binding(nameof(IsUnderLine), source: thisControl));

                    checkbox.CheckedChanged += thisControl.OnCheckedChanged;

                    thisControl._checkboxes.Add(checkbox);
                    // Fills rows left to right. For example, with Columns = 2 item 3 goes to
                    // column 3 % 2 = 1 and row 3 / 2 = 1.
                    thisControl.Children.Add(checkbox, counter % thisControl.Columns, counter / thisControl.Columns);
                    counter++;
                }
            }

            // Called directly because SelectedIndex has not changed, so the property system would
            // not fire its handler. This applies the existing selection and images to the new
            // children.
            OnSelectedIndexChanged(thisControl, thisControl.SelectedIndex, thisControl.SelectedIndex);
        }

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex),
            typeof(int),
            typeof(CustomRadioGroup),
            UnSelectedIndex,
            BindingMode.OneWay,
            propertyChanged: OnSelectedIndexChanged);

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Both values must be ints or nothing happens. A value matching no Index, such as -1,
        /// leaves every checkbox unchecked.
        /// </summary>
        private static void OnSelectedIndexChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is not CustomRadioGroup thisControl || oldValue is not int _ || newValue is not int intValue)
            {
                return;
            }

            // Raising the flag stops each Checked assignment below from being treated as a user
            // toggle and re-entering OnCheckedChanged.
            thisControl._isChangingChildCheckedFromParent = true;
            foreach (var checkbox in thisControl._checkboxes)
            {
                checkbox.Checked = checkbox.Index == intValue;
            }
            thisControl._isChangingChildCheckedFromParent = false;
            // Refreshes images for every child, since the checked state may have changed for any
            // of them.
            thisControl.UpdateImages();
        }


        /// <summary>
        /// Handles a toggle coming from a child and keeps at most one checked. Tapping the already
        /// selected box cannot clear it, because it is re-checked below.
        /// </summary>
        private void OnCheckedChanged(object? sender, bool e)
        {
            if (sender is not CustomCheckbox changedCheckbox)
            {
                return;
            }

            // Ignores events caused by this control's own Checked writes.
            if (_isChangingChildCheckedFromParent)
            {
                return;
            }

            var oldSelectedIndex = SelectedIndex;
            var changedIndex = _checkboxes.IndexOf(changedCheckbox);

            if (changedIndex >= 0)
            {
                // A newly checked box forces every other checked box off, so the selection moves.
                // For example, going from index 2 to index 0 unchecks box 2 and ends with
                // SelectedIndex 0.
                if (changedCheckbox.Checked)
                {
                    foreach (var checkbox in _checkboxes.Where(checkbox => checkbox != changedCheckbox)
                        .Where(checkbox => checkbox.Checked))
                    {
                        _isChangingChildCheckedFromParent = true;
                        checkbox.Checked = false;
                        _isChangingChildCheckedFromParent = false;
                    }
                }
                else
                {
                    // An unchecked box is forced back on, so the radio keeps its selection and the
                    // index stays the same.
                    _isChangingChildCheckedFromParent = true;
                    changedCheckbox.Checked = true;
                    _isChangingChildCheckedFromParent = false;
                }

                // This assignment runs OnSelectedIndexChanged whenever the value differs, which
                // re-applies check states across all children.
                SelectedIndex = changedCheckbox.Checked ? changedCheckbox.Index : UnSelectedIndex;
                UpdateImages();
            }
            else
            {
                // A sender missing from _checkboxes clears the whole selection.
                foreach (var checkbox in _checkboxes.Where(checkbox => checkbox.Checked))
                {
                    _isChangingChildCheckedFromParent = true;
                    checkbox.Checked = false;
                    _isChangingChildCheckedFromParent = false;
                }

                UpdateImages();
                SelectedIndex = UnSelectedIndex;
            }

            // Compares with the index captured before the toggle. Re-tapping the selected box
            // leaves it unchanged, so no event is raised.
            var newSelectedIndex = SelectedIndex;
            if (oldSelectedIndex == newSelectedIndex)
            {
                return;
            }

            CheckedChanged?.Invoke(this, newSelectedIndex);
        }

        /// <summary>
        /// Sets each child's image from its current Checked state, using the group's current
        /// selected and deselected images.
        /// </summary>
        private void UpdateImages()
        {
            foreach (var checkbox in _checkboxes)
            {
                checkbox.ImageSource = checkbox.Checked ? SelectedImage : DeselectedImage;
            }
        }
    }
}
