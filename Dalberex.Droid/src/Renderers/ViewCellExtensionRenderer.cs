using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Graphics.Drawables;
using Android.Views;
using Dalberex.Common.Extensions;
using Xamarin.Forms.Platform.Android;
using Cell = Xamarin.Forms.Cell;

namespace Dalberex.Droid.Renderers
{
    /// <summary>
    /// Shows SelectedBackgroundColor while a cell is selected. On deselection it puts back the
    /// background the cell had when it was created.
    /// </summary>
    public sealed class ViewCellExtensionRenderer : ViewCellRenderer
    {
        private static readonly ConditionalWeakTable<View, Drawable> OriginalBackgrounds = new ConditionalWeakTable<View, Drawable>();

        private View _cellCore;
        private Drawable _unselectedBackground;
        private bool _selected;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Android.Content.Context context)
        {
            // Each new cell view resets the selection flag and stores that view's own background
            // for later restoring.
            _cellCore = base.GetCellCore(item, convertView, parent, context);
            _selected = false;

            if(_cellCore != null)
            {
                _unselectedBackground = OriginalBackgrounds.GetValue(_cellCore, v => v.Background);
                _cellCore.SetBackground(_unselectedBackground);
            }

            return _cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);

            if(string.Equals(args.PropertyName, "IsSelected", StringComparison.Ordinal))
            {
                // Selection is tracked by flipping a flag on every IsSelected change, not by
                // reading the cell. This assumes the changes alternate between true and false.
                _selected = !_selected;

                if(_cellCore != null)
                {
                    if(_selected)
                    {
                        if(sender is ViewCellExtension viewCell)
                            _cellCore.SetBackgroundColor(viewCell.SelectedBackgroundColor.ToAndroid());
                    }
                    else
                        _cellCore.SetBackground(_unselectedBackground);
                }
            }
        }
    }
}
