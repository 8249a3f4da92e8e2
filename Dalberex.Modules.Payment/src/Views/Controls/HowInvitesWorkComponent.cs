/*
 * Renders a three-column table from bindable data. Each dictionary entry becomes a category block:
 * its key strings fill column 0, and each of its value rows fills a duration cell and an amount
 * cell in columns 1 and 2. Any change to the rows, separator colors or shading color rebuilds the
 * whole grid and replaces Content. Rows alternate shading within a category. A one-unit-high
 * separator row spans all columns before the first category and after each category, with colors
 * cycling through SeparatorColors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Dalberex.Modules.Payment.Views.Controls
{
    public sealed class HowInvitesWorkComponent : ContentView
    {
        public static readonly BindableProperty RowsProperty = BindableProperty.Create(nameof(Rows),
            typeof(IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>), typeof(HowInvitesWorkComponent), propertyChanged: OnTableChanged);

        public static readonly BindableProperty SeparatorColorsProperty = BindableProperty.Create(nameof(SeparatorColors),
            typeof(IEnumerable<Color>), typeof(HowInvitesWorkComponent), propertyChanged: OnTableChanged);

        public static readonly BindableProperty ShadingColorProperty = BindableProperty.Create(nameof(ShadingColor),
            typeof(Color), typeof(HowInvitesWorkComponent), Color.Transparent, propertyChanged: OnTableChanged);

        public IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>> Rows
        {
            get => (IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public IEnumerable<Color> SeparatorColors
        {
            get => (IEnumerable<Color>)GetValue(SeparatorColorsProperty);
            set => SetValue(SeparatorColorsProperty, value);
        }

        public Color ShadingColor
        {
            get => (Color)GetValue(ShadingColorProperty);
            set => SetValue(ShadingColorProperty, value);
        }

        /// <summary>
        /// Shared by all three properties. BuildTable reads every property, so the final table does
        /// not depend on the order they are set, though each assignment causes its own rebuild.
        /// </summary>
        private static void OnTableChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((HowInvitesWorkComponent)bindable).BuildTable();

        private void BuildTable()
        {
            // Materialized once so AddSeparator can index it. Null becomes an empty array, which
            // leaves every separator at its default color.
            var colors = SeparatorColors?.ToArray() ?? Array.Empty<Color>();
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            // The inner table's first separator is placed at grid row 0, above every category.
            var table = new HowInvitesWorkInnerTable(new TableSeparator());
            AddSeparator(grid, table.Separators[0], colors, 0);

            // A null Rows still yields a grid holding only the leading separator. Categories
            // appear in the dictionary's enumeration order.
            foreach (var entry in Rows ?? new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>())
            {
                // RowBegin records the grid row where this category's first inner row will go.
                var tableRow = new TableRow
                {
                    RowBegin = grid.RowDefinitions.Count,
                    CategoryStrings = entry.Key?.ToList() ?? new List<string>()
                };

                foreach (var cells in entry.Value ?? Enumerable.Empty<IEnumerable<string>>())
                {
                    var values = cells?.ToArray() ?? Array.Empty<string>();
                    // Shading restarts for each category: the first inner row is unshaded, the
                    // second shaded, and so on. Missing cells become empty strings, so a
                    // one-element row gets an empty amount.
                    var innerRow = new InnerTableRow
                    {
                        ShadingColor = ShadingColor,
                        IsShaded = tableRow.AssociatedInnerRows.Count % 2 == 1,
                        DurationContent = values.ElementAtOrDefault(0) ?? string.Empty,
                        AmountContent = values.ElementAtOrDefault(1) ?? string.Empty
                    };
                    // Read before the row definition is added, so it equals the new row's index.
                    var row = grid.RowDefinitions.Count;

                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // The shading box spans columns 1 and 2 behind both labels. It is added before
                    // them so they draw on top of it.
                    grid.Children.Add(innerRow.ShadingBox, 1, 3, row, row + 1);
                    grid.Children.Add(innerRow.DurationLabel, 1, row);
                    grid.Children.Add(innerRow.AmountLabel, 2, row);
                    tableRow.AssociatedInnerRows.Add(innerRow);
                }

                // The category cell spans column 0 from RowBegin to RowEnd inclusive, hence the +1
                // on the exclusive bottom. A category with no inner rows gets no cell, but it
                // still gets a separator.
                if (tableRow.AssociatedInnerRows.Count > 0)
                {
                    grid.Children.Add(tableRow.CategoryStackLayout, 0, 1, tableRow.RowBegin, tableRow.RowEnd + 1);
                }

                table.Rows.Add(tableRow);

                // Every category is followed by its own separator, and that separator's index
                // selects its color.
                var separator = new TableSeparator();
                table.Separators.Add(separator);
                AddSeparator(grid, separator, colors, table.Separators.Count - 1);
            }

            Content = grid;
        }

        /// <summary>
        /// Appends a one-unit-high row, spans the separator's box across all three columns, and
        /// records the row number on the separator. Colors cycle by index: with two colors,
        /// separators 0, 1 and 2 get colors 0, 1 and 0.
        /// </summary>
        private static void AddSeparator(Grid grid, TableSeparator separator, Color[] colors, int index)
        {
            separator.RowNum = grid.RowDefinitions.Count;

            if (colors.Length > 0)
            {
                separator.Color = colors[index % colors.Length];
            }

            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            grid.Children.Add(separator.Box, 0, 3, separator.RowNum, separator.RowNum + 1);
        }
    }
}
