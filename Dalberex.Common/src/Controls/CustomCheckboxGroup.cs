/*
 * Lays out one CustomCheckbox for each item of a bound list and keeps their checked states in step
 * with a two-way bindable list of bools, one bool per item. Assigning ItemsSource rebuilds every
 * child. Assigning SelectedItems, or changing its contents, pushes the values into the checkboxes.
 * A user toggle writes its value into SelectedItems at the checkbox's Index, runs
 * ItemSelectedCommand and raises the group's CheckedChanged with that index. A shared flag,
 * _isChangingSelectedItems, stops the group from reacting to the resizing it does to SelectedItems
 * itself.
 */
using Core.FE.XAM.Extensions;
using Dalberex.Common.Enums;
using DynamicData;
using Xamarin.Forms;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System;
using System.Linq;
using Xamarin.Forms.Internals;
using System.Reflection;
using System.Windows.Input;

namespace Dalberex.Common.Controls
{
	public sealed class CustomCheckboxGroup : StackLayout
	{
        #region - Private variables -

        /// <summary>
        /// True while EnsureSelectedItemsSizeFromItemsSource is replacing or resizing
        /// SelectedItems. Both SelectedItems handlers return early while it is set.
        /// </summary>
        bool _isChangingSelectedItems;

        #endregion

        #region - Bindable properties -  

        /// <summary>
        /// This is a plain property, not a bindable one. It is read only when the checkboxes are
        /// built, so changing it later leaves existing checkboxes unstyled until ItemsSource is
        /// assigned again.
        /// </summary>
        public Style LabelStyle { get; set; }
        public static readonly BindableProperty RadioGroupThemeProperty = BindableProperty.Create(nameof(RadioGroupTheme), typeof(RadioGroupTheme), typeof(CustomCheckboxGroup), RadioGroupTheme.Colored);

        public RadioGroupTheme RadioGroupTheme
        {
            get { return (RadioGroupTheme)GetValue(RadioGroupThemeProperty); }
            set { SetValue(RadioGroupThemeProperty, value); }
        }

        /// <summary>
        /// Name of the item property that supplies each checkbox's text, looked up by reflection.
        /// </summary>
        public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding), typeof(string), typeof(CustomCheckboxGroup), defaultValue: "Name");

        public string ItemDisplayBinding
        {
            get { return (string)GetValue(ItemDisplayBindingProperty); }
            set { SetValue(ItemDisplayBindingProperty, value); }
        }

        /// <summary>
        /// The selected and deselected images default to file names, which are turned into
        /// ImageSource values by the implicit conversion from string. A new image is applied only
        /// to checkboxes whose state changes afterwards.
        /// </summary>
        public static readonly BindableProperty SelectedImageProperty = BindableProperty.Create(nameof(SelectedImage), typeof(ImageSource), typeof(CustomCheckboxGroup), defaultValueCreator: SelectedImageDefaultValueCreator);

        public ImageSource SelectedImage
        {
            get { return (ImageSource)GetValue(SelectedImageProperty); }
            set { SetValue(SelectedImageProperty, value); }
        }

        public static readonly BindableProperty DeselectedImageProperty = BindableProperty.Create(nameof(DeselectedImage), typeof(ImageSource), typeof(CustomCheckboxGroup), defaultValueCreator: DeselectedImageDefaultValueCreator);

        public ImageSource DeselectedImage
        {
            get { return (ImageSource)GetValue(DeselectedImageProperty); }
            set { SetValue(DeselectedImageProperty, value); }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CustomCheckboxGroup),
            propertyChanged: OnItemsSourcePropertyChanged);

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// There is one bool per ItemsSource entry, in the same order. The group creates this list
        /// when none is bound and pads or trims it to the item count.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<bool>), typeof(CustomCheckboxGroup),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnSelectedItemsPropertyChanged);

        public ObservableCollection<bool> SelectedItems
        {
            get { return (ObservableCollection<bool>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CustomCheckboxGroup));

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }
        #endregion

        #region - Property Changed -

        private static ImageSource SelectedImageDefaultValueCreator(BindableObject bindable)
        {
            return "radio_button_on.png";
        }

        private static ImageSource DeselectedImageDefaultValueCreator(BindableObject bindable)
        {
            return "radio_button_off.png";
        }

        /// <summary>
        /// Rebuilds all children from the new list. It detaches the old checkboxes, creates one
        /// checkbox per item with its display text and initial state, and finally sizes
        /// SelectedItems to match.
        /// </summary>
        static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CustomCheckboxGroup group))
            {
                return;
            }

            // Unsubscribing before the children are cleared stops removed checkboxes from writing
            // into SelectedItems.
            foreach (var child in group.Children)
            {
                if (child is CustomCheckbox checkbox)
                {
                    checkbox.CheckedChanged -= group.OnCheckedChanged;
                }
            }

            group.Children.Clear();

            if (newValue is IList itemsSource)
            {
                int i = 0;
                foreach (var data in itemsSource)
                {
                    string text = null;

                    // Example: with the default "Name" and an item whose Name is "Card", the text
                    // is "Card". An item that is null, lacks the property, or has a null value
                    // gets null text.
                    if (!string.IsNullOrWhiteSpace(group.ItemDisplayBinding))
                    {
                        PropertyInfo info = data?.GetType().GetProperty(group.ItemDisplayBinding);

                        if (info != null)
                        {
                            var value = info.GetValue(data, null);

                            if (value != null)
                            {
                                text = value.ToString();
                            }
                        }
                    }

                    var checkbox = new CustomCheckbox
                    {
                        Index = i,
                        Text = text,
                        LabelStyle = group.LabelStyle
                    };

                    var isChecked = false;

                    // A SelectedItems list shorter than the items leaves the rest unchecked. For
                    // example, with [true] and three items, only the first checkbox starts
                    // checked.
                    if (group.SelectedItems?.Count > i && group.SelectedItems[i])
                    {
                        isChecked = true;
                    }

                    // Checked is set before the group subscribes to CheckedChanged, so the initial
                    // state does not come back as a user change.
                    checkbox.Checked = isChecked;
                    checkbox.ImageSource = isChecked ? group.SelectedImage : group.DeselectedImage;

                    checkbox.CheckedChanged += group.OnCheckedChanged;

                    group.Children.Add(checkbox);

                    i++;
                }
            }

            // This pads or trims SelectedItems to the new item count, creating the list if none is
            // bound.
            group.EnsureSelectedItemsSizeFromItemsSource();
        }

        static void OnSelectedItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CustomCheckboxGroup group))
            {
                return;
            }

            // This skips the assignment made inside EnsureSelectedItemsSizeFromItemsSource, which
            // subscribes to the new list itself.
            if (group._isChangingSelectedItems)
            {
                return;
            }

            // The collection subscription moves from the old list to the new one, so edits to a
            // list that is no longer bound are ignored.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= group.OnSelectedItemsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += group.OnSelectedItemsCollectionChanged;
            }

            group.SelectedItemsChanged();
        }

        #endregion

        #region - Private methods - 

        /// <summary>
        /// Makes SelectedItems exactly as long as ItemsSource, with missing entries added as false.
        /// For example, four items and [true, false] become [true, false, false, false], while two
        /// items and four entries drop indexes 3 and 2. With no ItemsSource the count is 0, so the
        /// list is emptied. The flag keeps the group's own handlers from reacting to these edits.
        /// The method returns true once a list is available.
        /// </summary>
        bool EnsureSelectedItemsSizeFromItemsSource()
        {
            var count = ItemsSource?.Count ?? 0;

            _isChangingSelectedItems = true;
            
            if (SelectedItems == null)
            {
                SelectedItems = new ObservableCollection<bool>();
                SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            }

            if (SelectedItems == null)
            {
                return false;
            }

            if (count > SelectedItems.Count)
            {
                SelectedItems.AddRange(Enumerable.Repeat(false, count - SelectedItems.Count));
            }
            else if (count < SelectedItems.Count)
            {
                // Removing from the end keeps the lower indexes valid during the loop.
                for (int i = SelectedItems.Count - 1; i >= count; i--)
                {
                    SelectedItems.RemoveAt(i);
                }
            }

            _isChangingSelectedItems = false;

            return true;
        }



        /// <summary>
        /// Reacts to edits of the bound list made outside the group and pushes them into the
        /// checkboxes.
        /// </summary>
        void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isChangingSelectedItems)
            {
                return;
            }

            SelectedItemsChanged();
        }

        /// <summary>
        /// Copies every entry of SelectedItems into the checkbox at the same index. It relies on
        /// there being one child per item, which the ItemsSource rebuild ensures.
        /// </summary>
        void SelectedItemsChanged()
        {
            if (ItemsSource == null || !EnsureSelectedItemsSizeFromItemsSource())
            {
                return;
            }

            for (int i = 0; i < SelectedItems.Count; i++)
            {
                var checked_ = SelectedItems[i];

                // This updates only checkboxes whose state differs. The write from
                // OnCheckedChanged arrives here with the checkbox already matching, so it does not
                // loop back.
                if (Children[i] is CustomCheckbox checkbox && checkbox.Checked != checked_)
                {
                    checkbox.Checked = checked_;
                    checkbox.ImageSource = checked_ ? SelectedImage : DeselectedImage;
                }
            }
        }

        /// <summary>
        /// Handles a checkbox's own change. It finds the SelectedItems entry at the checkbox's
        /// Index, stores the new value, swaps the image and runs ItemSelectedCommand. Only one
        /// index can match, so at most one entry changes.
        /// </summary>
        void OnCheckedChanged(object sender, bool e)
        {
            if (!(sender is CustomCheckbox checkbox))
            {
                return;
            }

            var changed = false;

            if (!EnsureSelectedItemsSizeFromItemsSource())
            {
                return;
            }

            for (int i = 0; i < SelectedItems.Count; i++)
            {
                // An entry that already holds the value leaves changed false, so neither the
                // command nor the group event runs.
                if (checkbox.Index.Equals(i) && SelectedItems[i] != e)
                {
                    SelectedItems[i] = e;

                    // Here Checked already equals e, because the checkbox raises its event after
                    // the property has changed.
                    checkbox.ImageSource = checkbox.Checked ? SelectedImage : DeselectedImage;

                    ItemSelectedCommand.TryExecuteCommand();

                    changed = true;
                }
            }

            if (changed)
            {
                // The group's event carries the index of the changed checkbox rather than its bool
                // value.
                CheckedChanged?.Invoke(this, checkbox.Index);
            }
        }

        /// <summary>
        /// This is raised after a user toggle has been written into SelectedItems, with the index
        /// of the toggled item.
        /// </summary>
        public event EventHandler<int> CheckedChanged;

        #endregion
    }
}
