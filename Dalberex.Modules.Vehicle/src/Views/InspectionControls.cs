/*
 * Three inspection controls built in code. ImageCaptureView shows the text of a validatable path
 * and runs a validate command whenever a different path object is assigned. IssueLookupPicker
 * builds one checkbox row per item and pairs item i with flag i of a parallel bool list, writing
 * checkbox changes back into that list. IssuesEditorView exposes two bindable commands and two
 * two-way index properties that start at -1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Core.FE.XAM.Validations;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views
{
    public sealed class ImageCaptureView : ContentView
    {
        public static readonly BindableProperty ImagePathProperty =
            BindableProperty.Create(nameof(ImagePath), typeof(ValidatableObject<string>), typeof(ImageCaptureView), null, BindingMode.TwoWay, propertyChanged: OnImagePathChanged);

        public static readonly BindableProperty ValidateCommandProperty =
            BindableProperty.Create(nameof(ValidateCommand), typeof(ICommand), typeof(ImageCaptureView));

        private readonly Label _pathLabel = new Label();

        public ImageCaptureView()
        {
            Content = _pathLabel;
        }

        public ValidatableObject<string> ImagePath
        {
            get => (ValidatableObject<string>)GetValue(ImagePathProperty);
            set => SetValue(ImagePathProperty, value);
        }

        public ICommand ValidateCommand
        {
            get => (ICommand)GetValue(ValidateCommandProperty);
            set => SetValue(ValidateCommandProperty, value);
        }

        /// <summary>
        /// Runs only when a different ValidatableObject instance is assigned; editing Value inside
        /// the same object does not reach here. A null object clears the label. The label is
        /// updated before ValidateCommand runs with a null parameter.
        /// </summary>
        private static void OnImagePathChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ImageCaptureView)bindable;
            view._pathLabel.Text = (newValue as ValidatableObject<string>)?.Value;
            view.ValidateCommand?.Execute(null);
        }
    }

    public sealed class IssueLookupPicker : ContentView
    {
        /// <summary>
        /// Replacing either list rebuilds every row. The two lists are matched by position only, so
        /// their orders must line up.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(IList), typeof(IssueLookupPicker), null, BindingMode.TwoWay, propertyChanged: (bindable, _, __) => ((IssueLookupPicker)bindable).Refresh());

        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create(nameof(SelectedItems), typeof(IList<bool>), typeof(IssueLookupPicker), null, BindingMode.TwoWay, propertyChanged: (bindable, _, __) => ((IssueLookupPicker)bindable).Refresh());

        private readonly StackLayout _items = new StackLayout();

        public IssueLookupPicker()
        {
            Content = _items;
        }

        public IList Items
        {
            get => (IList)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public IList<bool> SelectedItems
        {
            get => (IList<bool>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Example: items Dent, Scratch, Crack with flags [true, false] give three rows. Rows 0 and
        /// 1 start checked and unchecked. Row 2 starts unchecked, and its changes are not stored
        /// because index 2 is past the flag list.
        /// </summary>
        private void Refresh()
        {
            _items.Children.Clear();
            var items = Items?.Cast<object>().ToList() ?? new List<object>();
            for (var index = 0; index < items.Count; index++)
            {
                // A fresh copy per iteration lets each handler capture its own index. A for-loop
                // variable is shared across iterations, so capturing index would give every
                // handler the final count.
                var position = index;
                var checkBox = new CheckBox { IsChecked = SelectedItems != null && position < SelectedItems.Count && SelectedItems[position] };
                checkBox.CheckedChanged += (_, args) =>
                {
                    // The flag is written in place, and the list object stays the same. The
                    // bindable property sees no new value, so no rebuild follows a tap.
                    if (SelectedItems != null && position < SelectedItems.Count)
                    {
                        SelectedItems[position] = args.Value;
                    }
                };
                _items.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { checkBox, new Label { Text = items[position]?.ToString() } }
                });
            }
        }
    }

    public sealed class IssuesEditorView : ContentView
    {
        public static readonly BindableProperty ValidateIssueCommandProperty =
            BindableProperty.Create(nameof(ValidateIssueCommand), typeof(ICommand), typeof(IssuesEditorView));

        public static readonly BindableProperty ValidateImageCommandProperty =
            BindableProperty.Create(nameof(ValidateImageCommand), typeof(ICommand), typeof(IssuesEditorView));

        /// <summary>
        /// Both indexes start at -1, outside any valid list position, and TwoWay lets values set on
        /// the control reach the bound source.
        /// </summary>
        public static readonly BindableProperty AddIssueIndexProperty =
            BindableProperty.Create(nameof(AddIssueIndex), typeof(int), typeof(IssuesEditorView), -1, BindingMode.TwoWay);

        public static readonly BindableProperty RemoveIssueIndexProperty =
            BindableProperty.Create(nameof(RemoveIssueIndex), typeof(int), typeof(IssuesEditorView), -1, BindingMode.TwoWay);

        public ICommand ValidateIssueCommand
        {
            get => (ICommand)GetValue(ValidateIssueCommandProperty);
            set => SetValue(ValidateIssueCommandProperty, value);
        }

        public ICommand ValidateImageCommand
        {
            get => (ICommand)GetValue(ValidateImageCommandProperty);
            set => SetValue(ValidateImageCommandProperty, value);
        }

        public int AddIssueIndex
        {
            get => (int)GetValue(AddIssueIndexProperty);
            set => SetValue(AddIssueIndexProperty, value);
        }

        public int RemoveIssueIndex
        {
            get => (int)GetValue(RemoveIssueIndexProperty);
            set => SetValue(RemoveIssueIndexProperty, value);
        }
    }
}
