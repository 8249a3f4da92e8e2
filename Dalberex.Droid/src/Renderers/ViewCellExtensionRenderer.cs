/*
 * Extends the list cell renderer so that a ViewCellExtension paints its SelectedBackgroundColor
 * while selected and goes back to its original background otherwise. The first background seen on
 * each native cell view is remembered in a weak table, so recycled views are reset to it rather
 * than to a selection color left over from earlier use. GetCellCore stores the view and resets the
 * selection flag; OnCellPropertyChanged then repaints when the adapter's IsSelected value changes.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Graphics.Drawables;
using Android.Views;
using Dalberex.Common.Extensions;
using Xamarin.Forms.Platform.Android;
using BindableProperty = Xamarin.Forms.BindableProperty;
using Cell = Xamarin.Forms.Cell;

namespace Dalberex.Droid.Renderers
{
    public sealed class ViewCellExtensionRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Keyed weakly by view, so entries go away with their views; GetValue runs the factory
        /// only the first time a view is seen, so it returns the original background even after the
        /// view has been repainted.
        /// </summary>
        private static readonly ConditionalWeakTable<View, Drawable> OriginalBackgrounds = new ConditionalWeakTable<View, Drawable>();

        // The list adapter's attached IsSelected property, which it sets on the cell it selects; it is
        // internal, so it is looked up by name.
        private static readonly BindableProperty IsSelectedProperty = (BindableProperty)typeof(ViewCellRenderer).Assembly
            .GetType("Xamarin.Forms.Platform.Android.ListViewAdapter")
            .GetField("IsSelectedProperty", BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null);

        private View _cellCore;
        private Drawable _unselectedBackground;
        private bool _selected;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Android.Content.Context context)
        {
            // Each call clears the selection flag and restores the remembered background, since a
            // recycled convertView may still show another cell's selection color.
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
                // Selection is read from the cell, so a cell view created or recycled while its
                // cell is selected stays in step.
                _selected = (bool)((Cell)sender).GetValue(IsSelectedProperty);

                if(_cellCore != null)
                {
                    if(_selected)
                    {
                        // Only ViewCellExtension cells get a selection color; other selected cells
                        // keep their current background.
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
