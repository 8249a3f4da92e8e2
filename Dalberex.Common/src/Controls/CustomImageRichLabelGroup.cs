/*
 * Shows the items of ItemsSource as a grid of ImageRichLabel children, filled row by row across
 * Columns columns. Each time ItemsSource changes, the grid unhooks the tap handlers of its old
 * children, clears them, and builds one child per item. Each child's text and image are read by
 * reflection from the item's properties. The image flags and placeholders are bound from this grid
 * to every child, so later changes reach existing rows, while LabelStyle and Columns are read only
 * while children are built. A child reporting a true tap updates SelectedIndex, raises
 * TappedChanged and then runs ItemTappedCommand.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Prism.Ioc;
using Xamarin.Forms;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Common.Controls
{
    public sealed class CustomImageRichLabelGroup : Grid
    {
        public static readonly BindableProperty LeftImagePlaceholderProperty =
            BindableProperty.Create(nameof(LeftImagePlaceholder),                   typeof(ImageSource),        typeof(CustomImageRichLabelGroup));

        public static readonly BindableProperty LeftImageProperty =
            BindableProperty.Create(nameof(LeftImage),                              typeof(Image),              typeof(CustomImageRichLabelGroup));

        public static readonly BindableProperty RightImagePlaceholderProperty =
            BindableProperty.Create(nameof(RightImagePlaceholder),                  typeof(ImageSource),        typeof(CustomImageRichLabelGroup), RightImageDefault);

        public static readonly BindableProperty RightImageProperty =
            BindableProperty.Create(nameof(RightImage),                             typeof(Image),              typeof(CustomImageRichLabelGroup));

        public static readonly BindableProperty HasLeftImageProperty =
            BindableProperty.Create(nameof(HasLeftImage),                           typeof(bool),               typeof(CustomImageRichLabelGroup), default(bool));

        public static readonly BindableProperty HasRightImageProperty =
            BindableProperty.Create(nameof(HasRightImage),                          typeof(bool),               typeof(CustomImageRichLabelGroup), default(bool));

        public static readonly BindableProperty HasBottomProperty =
            BindableProperty.Create(nameof(HasBottom),                              typeof(bool),               typeof(CustomImageRichLabelGroup), true);
        
        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns),                                typeof(int),                typeof(CustomImageRichLabelGroup), 1);

        public static readonly BindableProperty ItemDisplayBindingProperty =
            BindableProperty.Create(nameof(ItemDisplayBinding),                     typeof(string),             typeof(CustomImageRichLabelGroup), "Name");

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource),                            typeof(IList),              typeof(CustomImageRichLabelGroup), propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex),                          typeof(int),                typeof(CustomImageRichLabelGroup), -1, BindingMode.TwoWay);

        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create(nameof(ItemTappedCommand),                      typeof(ICommand),           typeof(CustomImageRichLabelGroup));

        /// <summary>
        /// Picks the arrow asset by the current culture's reading direction, so a right-to-left
        /// culture gets "left_arrow.png". The string becomes an ImageSource through the
        /// Xamarin.Forms implicit conversion.
        /// </summary>
        private static ImageSource RightImageDefault
            => ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft
                ? "left_arrow.png"
                : "right_arrow.png";

        /// <summary>
        /// This is a plain property with no change notification. It is copied into each child only
        /// when children are built, so it must be set before ItemsSource.
        /// </summary>
        public Style LabelStyle           { get; set; }
        public        ImageSource LeftImagePlaceholder   {
            get => (ImageSource)GetValue(LeftImagePlaceholderProperty);
            set => SetValue(LeftImagePlaceholderProperty, value);
        }
        public Image LeftImage   {
            get => (Image)GetValue(LeftImageProperty);
            set => SetValue(LeftImageProperty, value);
        }

        public        ImageSource RightImagePlaceholder   {
            get => (ImageSource)GetValue(RightImagePlaceholderProperty);
            set => SetValue(RightImagePlaceholderProperty, value);
        }
        public Image RightImage   {
            get => (Image)GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }

        public bool HasLeftImage
        {
            get => (bool)GetValue(HasLeftImageProperty);
            set => SetValue(HasLeftImageProperty, value);
        }

        public bool HasRightImage
        {
            get => (bool)GetValue(HasRightImageProperty);
            set => SetValue(HasRightImageProperty, value);
        }

        public bool HasBottom
        {
            get => (bool)GetValue(HasBottomProperty);
            set => SetValue(HasBottomProperty, value);
        }
        
        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        public string ItemDisplayBinding
        {
            get => (string)GetValue(ItemDisplayBindingProperty);
            set => SetValue(ItemDisplayBindingProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }
        
        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is CustomImageRichLabelGroup control))
            {
                return;
            }

            // Handlers are detached before Clear, so the removed children no longer call back into
            // this grid.
            if (oldValue != null)
            {
                foreach (var item in control.Children.OfType<ImageRichLabel>())
                {
                    item.TappedChanged -= control.OnTappedChanged;
                }
            }

            control.Children.Clear();

            // A null or non-IList value leaves the grid empty.
            if (!(newValue is IList newItemsList))
            {
                return;
            }

            int index = 0;

            foreach (var item in newItemsList)
            {
                // A null item still gets a label and takes up a grid slot, with null text and no
                // image.
                var type = item?.GetType();

                // Reads the public property named by ItemDisplayBinding. A missing property or a
                // non-string value yields null text instead of throwing.
                var text = !string.IsNullOrWhiteSpace(control.ItemDisplayBinding)
                    ? type?.GetProperty(control.ItemDisplayBinding)?.GetValue(item) as string
                    : null;

                // The property must be literally named "Image" and hold a
                // Core.FE.XAM.Models.Image, otherwise the cast gives null.
                var image = type?.GetProperty(nameof(Image))?.GetValue(item) as Image;

                // The item's single image feeds both the left and the right image of the child.
                // Which one shows depends on the bound HasLeftImage and HasRightImage flags.
                var imageRichLabel = new ImageRichLabel
                {
                    Index       = index,
                    Text        = text,
                    LabelStyle  = control.LabelStyle,
                    LeftImage   = image,
                    RightImage  = image
                };

                // Bindings with this grid as the source keep every child in step when these four
                // grid properties change after the build.
                imageRichLabel.SetBinding(ImageRichLabel.HasRightImageProperty,         new Binding(HasRightImageProperty.PropertyName,         source: control));
                imageRichLabel.SetBinding(ImageRichLabel.HasLeftImageProperty,          new Binding(HasLeftImageProperty.PropertyName,          source: control));
                imageRichLabel.SetBinding(ImageRichLabel.LeftImagePlaceholderProperty,  new Binding(LeftImagePlaceholderProperty.PropertyName,  source: control));
                imageRichLabel.SetBinding(ImageRichLabel.RightImagePlaceholderProperty, new Binding(RightImagePlaceholderProperty.PropertyName, source: control));

                imageRichLabel.TappedChanged += control.OnTappedChanged;

                // The position is row-major. With Columns = 2, index 3 lands in column 1, row 1.
                // Columns must be above zero because it is a divisor.
                control.Children.Add(imageRichLabel, index % control.Columns, index / control.Columns);

                index += 1;
            }
        }

        public event EventHandler<int> TappedChanged;
        /// <summary>
        /// Handles the tap notification of any child. Only a true value counts as a tap, and a
        /// false value is ignored.
        /// </summary>
        private void OnTappedChanged(object sender, bool e)
        {
            if (!(sender is ImageRichLabel control))
            {
                return;
            }

            if (!e) { return; }

            // SelectedIndex is set first, so event handlers and the command already see the new
            // selection.
            SelectedIndex = control.Index;

            TappedChanged?.Invoke(this, control.Index);
            // The command is run through an extension helper with no parameter. The tapped index
            // is available to it only through SelectedIndex.
            ItemTappedCommand.TryExecuteCommand();
        }
    }
}
