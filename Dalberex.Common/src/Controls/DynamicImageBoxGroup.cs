/*
 * Lays out one image box per entry of a bound list of image issues inside this grid, filling each
 * row left to right with Columns cells. Whenever ItemsSource changes, the grid's children are
 * rebuilt, and each box gets its item's index, image and path plus the group's tap and validation
 * commands. The group subscribes to every box's CheckedChanged event. A checked notification
 * writes that box's index into the two-way SelectedIndex and then sets it back to -1.
 */
using Dalberex.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Core.FE.XAM;
using Core.FE.XAM.Validations;
using Prism.Commands;
namespace Dalberex.Common.Controls
{
    public sealed class DynamicImageBoxGroup : Grid
    {
        /// <summary>
        /// Collects each box built in OnItemsSourceChanged, in the same order they were placed in
        /// the grid.
        /// </summary>
        public ObservableCollection<DynamicImageBoxControl> Items;

        public IList<ImagesIssue> ItemsSource
        {
            get { return (IList<ImagesIssue>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ValidatableObject<string> InspectionImagePath
        {
            get { return (ValidatableObject<string>)GetValue(InspectionImagePathProperty); }
            set { SetValue(InspectionImagePathProperty, value); }
        }
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        public DelegateCommand TappedCommand
        {
            get { return (DelegateCommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }
        public DelegateCommand ValidateInspectionImageCommand
        {
            get { return (DelegateCommand)GetValue(ValidateInspectionImageCommandProperty); }
            set { SetValue(ValidateInspectionImageCommandProperty, value); }
        }
        public DelegateCommand AddInspectionCommand
        {
            get { return (DelegateCommand)GetValue(AddInspectionCommandProperty); }
            set { SetValue(AddInspectionCommandProperty, value); }
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList<ImagesIssue>), typeof(DynamicImageBoxControl), null, BindingMode.TwoWay, null, OnItemsSourceChanged);
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(DelegateCommand), typeof(DynamicImageBoxGroup), null, BindingMode.OneWay);
        public static readonly BindableProperty InspectionImagePathProperty = BindableProperty.Create(nameof(InspectionImagePath), typeof(ValidatableObject<string>), typeof(DynamicImageBoxGroup), null, BindingMode.TwoWay);
        public static readonly BindableProperty ValidateInspectionImageCommandProperty = BindableProperty.Create(nameof(ValidateInspectionImageCommand), typeof(DelegateCommand), typeof(DynamicImageBoxGroup), null, BindingMode.OneWay);
        public static readonly BindableProperty AddInspectionCommandProperty = BindableProperty.Create(nameof(AddInspectionCommand), typeof(DelegateCommand), typeof(DynamicImageBoxGroup), null, BindingMode.OneWay);
        /// <summary>
        /// Defaults to 1, so boxes stack in a single column unless set. It is read only when
        /// ItemsSource changes, so a later change does not re-layout existing boxes. A value of 0
        /// makes the modulo and division in OnItemsSourceChanged throw.
        /// </summary>
        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(nameof(Columns), typeof(int), typeof(DynamicImageBoxGroup), 1, BindingMode.OneWay);

        /// <summary>
        /// -1 is the resting value meaning no box is selected.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(DynamicImageBoxGroup), -1, BindingMode.TwoWay, null, OnSelectedIndexChanged);

        public static event EventHandler<int> SubCheckedChanged;

        public DynamicImageBoxGroup()
        {
            Items = new ObservableCollection<DynamicImageBoxControl>();
        }


        private static void OnItemsSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (DynamicImageBoxGroup)bindable;
            if (control == null)
            {
                return;
            }

            // Drop the previous boxes first so a replacement list does not leave stale boxes in
            // the grid.
            control.Children.Clear();

            var itemsSource = control.ItemsSource;
            if (itemsSource == null)
            {
                return;
            }

            int index = 0;
            foreach (var item in itemsSource)
            {
                // Null entries are skipped without advancing index, so they do not leave an empty
                // cell.
                if (item == null)
                { continue; }

                // The commands are read from the group at this moment, so setting them after
                // ItemsSource leaves these boxes with the values they had when the list was built.
                var newControl = new DynamicImageBoxControl
                {
                    Index = item.Index,
                    InspectionImage = item.ImageSource,
                    TappedCommand = control.TappedCommand,
                    InspectionImagePath = item.ImageSourcePath,
                    ValidateInspectionImageCommand = control.ValidateInspectionImageCommand,

                };
                // Routes each box's checked notification into this group's SelectedIndex.
                newControl.CheckedChanged += control.OnCheckedChanged;

                control.Items.Add(newControl);
                // Column is index modulo Columns and row is index divided by Columns. For example,
                // with Columns 3, index 4 lands in column 1 of row 1, and indexes 0 to 2 fill row
                // 0.
                control.Children.Add(newControl, index % control.Columns, index / control.Columns);
                index++;
            }
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Resetting to -1 is ignored here.
            if ((int)newValue == -1)
            {
                return;
            }
            var control = (DynamicImageBoxGroup)bindable;
        }

        /// <summary>
        /// With e = 2, SelectedIndex becomes 2 and then -1, so a two-way binding sees both values
        /// in turn. A negative e only writes -1.
        /// </summary>
        private void OnCheckedChanged(object sender, int e)
        {
            if (e > -1)
            {
                SelectedIndex = e;
            }
            SelectedIndex = -1;
        }
    }
}
