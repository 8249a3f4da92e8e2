/*
 * Builds a grid of ImageRichLabel tiles, one per item of ItemsSource, and tracks which tile is
 * selected. Whenever ItemsSource changes, the static callback tears down the old tiles and
 * rebuilds them, reading each item's text and images by reflection and copying the group's own
 * settings into every tile. Each tile's TappedChanged event is routed to OnTappedChanged. That
 * handler keeps SelectedIndex in step, raises the group's TappedChanged event and runs
 * ItemTappedCommand.
 */
#region

using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Prism.Ioc;
using Xamarin.Forms;

#endregion

namespace Dalberex.Common.Controls;

public sealed class CustomRichLabelGroup : Grid
{
    /// <summary>
    /// Sentinel for SelectedIndex meaning no tile is selected; it is also the value passed to
    /// TappedChanged on deselection.
    /// </summary>
    private const int NoneSelectedIndex = -1;

    public static readonly BindableProperty LeftImagePlaceholderProperty = BindableProperty.Create("LeftImagePlaceholder", typeof(ImageSource), typeof(CustomRichLabelGroup));
    public static readonly BindableProperty LeftImageProperty = BindableProperty.Create("LeftImage", typeof(Core.FE.XAM.Models.Image), typeof(CustomRichLabelGroup), null, BindingMode.OneWay, null, null, null, null, null);
    /// <summary>
    /// Evaluated once at type initialization, so the container must be able to resolve
    /// ICultureManager before the class is first touched. Later culture changes do not alter this
    /// default.
    /// </summary>
    private static readonly ImageSource _rightImageDefault = ContainerLocator.Container.Resolve<ICultureManager>().CurrentCulture.TextInfo.IsRightToLeft ? ImageSource.FromFile("left_arrow.png") : ImageSource.FromFile("right_arrow.png");
    public static readonly BindableProperty RightImagePlaceholderProperty = BindableProperty.Create("RightImagePlaceholder", typeof(ImageSource), typeof(CustomRichLabelGroup), _rightImageDefault);
    public static readonly BindableProperty RightImageProperty = BindableProperty.Create("RightImage", typeof(Core.FE.XAM.Models.Image), typeof(CustomRichLabelGroup), null, BindingMode.OneWay, null, null, null, null, null);
    public static readonly BindableProperty HasLeftImageProperty = BindableProperty.Create("HasLeftImage", typeof(bool), typeof(CustomRichLabelGroup), false);
    public static readonly BindableProperty HasRightImageProperty = BindableProperty.Create("HasRightImage", typeof(bool), typeof(CustomRichLabelGroup), false);
    public static readonly BindableProperty HasBottomProperty = BindableProperty.Create("HasBottom", typeof(bool), typeof(CustomRichLabelGroup), true);
    /// <summary>
    /// Must be at least 1, since tile placement divides and takes the remainder by this value.
    /// </summary>
    public static readonly BindableProperty ColumnsProperty = BindableProperty.Create("Columns", typeof(int), typeof(CustomRichLabelGroup), 1);
    /// <summary>
    /// Name of the item property whose string value becomes each tile's text; a blank name leaves
    /// every tile's text null.
    /// </summary>
    public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create("ItemDisplayBinding", typeof(string), typeof(CustomRichLabelGroup), "Name");
    public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IList), typeof(CustomRichLabelGroup), null, BindingMode.TwoWay, null, OnItemsSourceChanged, null, null, null);
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(CustomRichLabelGroup), NoneSelectedIndex, BindingMode.TwoWay);
    public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create("ItemTappedCommand", typeof(ICommand), typeof(CustomRichLabelGroup));

    /// <summary>
    /// Plain property, not bindable; it is only read while tiles are built, so it must be set
    /// before ItemsSource to take effect.
    /// </summary>
    public Style LabelStyle { get; set; }

    public ImageSource LeftImagePlaceholder
    {
        get => (ImageSource)GetValue(LeftImagePlaceholderProperty);
        set => SetValue(LeftImagePlaceholderProperty, value);
    }

    public Core.FE.XAM.Models.Image? LeftImage
    {
        get => (Core.FE.XAM.Models.Image)GetValue(LeftImageProperty);
        set => SetValue(LeftImageProperty, value);
    }

    public ImageSource RightImagePlaceholder
    {
        get => (ImageSource)GetValue(RightImagePlaceholderProperty);
        set => SetValue(RightImagePlaceholderProperty, value);
    }

    public Core.FE.XAM.Models.Image RightImage
    {
        get => (Core.FE.XAM.Models.Image)GetValue(RightImageProperty);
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

    public string? ItemDisplayBinding
    {
        get => (string)GetValue(ItemDisplayBindingProperty);
        set => SetValue(ItemDisplayBindingProperty, value);
    }

    public IList? ItemsSource
    {
        get => (IList)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public ICommand? ItemTappedCommand
    {
        get => (ICommand)GetValue(ItemTappedCommandProperty);
        set => SetValue(ItemTappedCommandProperty, value);
    }

    private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not CustomRichLabelGroup view)
        {
            return;
        }

        // Unsubscribes the old tiles before removing them, so discarded tiles can no longer drive
        // this group's selection.
        view.Children.OfType<ImageRichLabel>().ForEach(d => { d.TappedChanged -= view.OnTappedChanged; });
        view.Children.Clear();

        // A null or non-IList value leaves the grid empty.
        if (newValue is IList newSource)
        {
            var index = 0;
            foreach (var item in newSource)
            {
                // Reflection lookup by name; a missing property or a non-string value gives null
                // text rather than failing.
                var dataSource = !string.IsNullOrWhiteSpace(view.ItemDisplayBinding) ? item.GetType()?.GetProperty(view.ItemDisplayBinding)?.GetValue(item, null) as string : null;
                // An item property named Images that holds an ImageSource overrides the group's
                // left placeholder for that tile; otherwise the group's placeholder is used.
                var leftImageSource = item.GetType()?.GetProperty("Images")?.GetValue(item, null) as ImageSource;
                var rightImgSource = item.GetType()?.GetProperty("Image")?.GetValue(item, null) as Core.FE.XAM.Models.Image;

                // Settings are copied at build time, so changing the group's Has* or placeholder
                // properties afterwards does not reach existing tiles.
                var itemView = new ImageRichLabel
                {
                    Index = index,
                    Text = dataSource,
                    LabelStyle = view.LabelStyle,
                    HasRightImage = view.HasRightImage,
                    HasLeftImage = view.HasLeftImage,
                    LeftImage = rightImgSource,
                    RightImage = rightImgSource,
                    LeftImagePlaceholder = leftImageSource ?? view.LeftImagePlaceholder,
                    RightImagePlaceholder = view.RightImagePlaceholder,
                    HasBottom = view.HasBottom
                };

                itemView.TappedChanged += view.OnTappedChanged;
                // Tiles fill row by row: with Columns = 3, index 4 goes to column 4 % 3 = 1, row 4
                // / 3 = 1.
                view.Children.Add(itemView, index % view.Columns, index / view.Columns);

                index++;
            }
        }
    }

    /// <summary>
    /// Handles a tile reporting a change in its tapped state; e is true when the tile became tapped
    /// and false when it was untapped.
    /// </summary>
    private void OnTappedChanged(object? sender, bool e)
    {
        if (sender is not ImageRichLabel item)
        {
            return;
        }

        if (e)
        {
            // Re-tapping the tile that is already selected changes nothing and raises no event.
            if (SelectedIndex == item.Index)
            {
                return;
            }

            SelectedIndex = item.Index;
            TappedChanged?.Invoke(this, item.Index);

            ItemTappedCommand.TryExecuteCommand();
        }
        else
        {
            // Only the currently selected tile may clear the selection. For example, with
            // SelectedIndex 2, tile 2 reporting false resets it to -1, while tile 5 reporting
            // false is ignored.
            if (SelectedIndex != item.Index || SelectedIndex == NoneSelectedIndex)
            {
                return;
            }

            SelectedIndex = NoneSelectedIndex;
            TappedChanged?.Invoke(this, NoneSelectedIndex);
            ItemTappedCommand.TryExecuteCommand();
        }
    }

    /// <summary>
    /// Raised with the newly selected index, or with -1 when the selection is cleared.
    /// </summary>
    public event EventHandler<int>? TappedChanged;
}
