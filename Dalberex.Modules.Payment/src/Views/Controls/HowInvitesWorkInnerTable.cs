/*
 * Builds the Xamarin.Forms views for a table in which each category row spans one or more inner
 * rows holding duration and amount text. TableRow keeps a list of category labels and its
 * StackLayout's children in the same order, driven by a string list. TableRow also derives its
 * last row index from its inner rows. InnerTableRow mirrors its text, height and shading settings
 * straight onto its own labels and box. HowInvitesWorkInnerTable only collects separators and
 * rows, starting from one given separator. Styles and colors come from
 * PrismApplicationBase.Current.Resources when objects are built, so those resources must be loaded
 * before any of these are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using PrismApplicationBase = Prism.PrismApplicationBase;

namespace Dalberex.Modules.Payment.Views.Controls
{
    internal sealed class TableSeparator
    {
        private readonly BoxView _box;

        public int RowNum { get; set; }

        public Color Color
        {
            get => Box.Color;

            // Writes both Color and BackgroundColor, while the getter reads only Color.
            set => Box.Color = Box.BackgroundColor = value;
        }

        /// <summary>
        /// When _box is null, as after passing null to the second constructor, a new box colored
        /// from PrimaryColor is built on every read.
        /// </summary>
        public BoxView Box => _box ?? new BoxView { Margin = 0, Color = (Color)PrismApplicationBase.Current.Resources["PrimaryColor"] };

        public TableSeparator()
        {
            _box = new BoxView { Margin = 0, Color = (Color)PrismApplicationBase.Current.Resources["PrimaryColor"] };
        }

        /// <summary>
        /// Uses the given box as it is rather than copying it, so the caller and this separator
        /// share one view.
        /// </summary>
        public TableSeparator(BoxView firstSeparatorBox)
        {
            _box = firstSeparatorBox;
        }
    }

    internal sealed class TableRow
    {
        public int RowBegin { get; set; }
        /// <summary>
        /// Last row index covered by the inner rows; for example, RowBegin 3 with 2 inner rows
        /// gives 4, and with no inner rows it gives RowBegin - 1. The checked arithmetic throws
        /// OverflowException instead of wrapping.
        /// </summary>
        public int RowEnd => checked(RowBegin + AssociatedInnerRows.Count - 1);
        public List<string> CategoryStrings
        {
            // Builds a new list on each read, so editing the returned list changes no label until
            // it is assigned back.
            get => CategoryLabels.Select(label => label.Text).ToList();

            set
            {
                // Null clears every label and stack child rather than throwing.
                if (value == null)
                {
                    CategoryLabels.Clear();
                    CategoryStackLayout.Children.Clear();
                    return;
                }

                // Reuses existing labels in order, then appends or trims trailing ones. With 3
                // labels and 5 strings, three texts are overwritten and labels for value[3] and
                // value[4] are added. With 1 string, the first text is set and the labels at index
                // 2, then 1, are removed.
                var labelCount = CategoryLabels.Count;
                var numToSet = Math.Min(value.Count, labelCount);

                for (var i = 0; i < numToSet; ++i)
                {
                    CategoryLabels[i].Text = value[i];
                }

                if (value.Count > labelCount)
                {
                    var numToAdd = checked(value.Count - labelCount);

                    for (var i = 0; i < numToAdd; ++i)
                    {
                        // FontSizeVerySmall must be stored as OnPlatform<double>, or the cast
                        // throws InvalidCastException.
                        var label = new Label
                        {
                            Text = value[checked(labelCount + i)],
                            TextColor = (Color)PrismApplicationBase.Current.Resources["BlackColor"],
                            FontSize = (double)(OnPlatform<double>)PrismApplicationBase.Current.Resources["FontSizeVerySmall"],
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };

                        CategoryLabels.Add(label);
                        CategoryStackLayout.Children.Add(label);
                    }
                }
                else if (value.Count < labelCount)
                {
                    var numToRemove = checked(labelCount - value.Count);

                    for (var i = 0; i < numToRemove; ++i)
                    {
                        // Takes labels from the end backwards, so the computed indexes stay valid
                        // while removing. Removing by reference from both collections keeps them
                        // matched.
                        var label = CategoryLabels[checked(labelCount + (-1) - i)];
                        CategoryLabels.Remove(label);
                        CategoryStackLayout.Children.Remove(label);
                    }
                }
            }
        }
        /// <summary>
        /// Change these two collections only through CategoryStrings, which keeps them in matching
        /// order.
        /// </summary>
        public List<Label> CategoryLabels { get; } = new List<Label>();
        public StackLayout CategoryStackLayout { get; } = new StackLayout
        {
            Margin = 0,
            Padding = 0,
            Spacing = 0,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        /// <summary>
        /// Its count sets RowEnd.
        /// </summary>
        public List<InnerTableRow> AssociatedInnerRows { get; } = new List<InnerTableRow>();
    }

    internal sealed class InnerTableRow
    {
        private double _height;
        public double Height
        {
            get => _height;

            set
            {
                _height = value;
                // Both labels get the same HeightRequest, so a row's duration and amount cells
                // share one height.
                DurationLabel.HeightRequest = value;
                AmountLabel.HeightRequest = value;
            }
        }

        private bool _isShaded;
        public bool IsShaded
        {
            get => _isShaded;

            set
            {
                _isShaded = value;

                if (value)
                {
                    // IsShaded and ShadingColor each reapply the box color from both values, so
                    // they can be set in either order. An unshaded box is transparent.
                    ShadingBox.Color = ShadingBox.BackgroundColor = ShadingColor;
                }
                else
                {
                    ShadingBox.Color = ShadingBox.BackgroundColor = Color.Transparent;
                }
            }
        }

        private string _durationContent = string.Empty;
        public string DurationContent
        {
            get => _durationContent;

            set
            {
                // The label follows this property, but text written directly to DurationLabel is
                // not reflected back here.
                _durationContent = value;
                DurationLabel.Text = value;
            }
        }

        public Label DurationLabel { get; } = new Label
        {
            Margin = new Thickness(5, 0, 5, 0), 
            Padding = 0, 
            Text = string.Empty, 
            Style = (Style)PrismApplicationBase.Current.Resources["VerySmallBlackLabel"],
            HorizontalTextAlignment = TextAlignment.Start
        };

        private string _amountContent = string.Empty;
        public string AmountContent
        {
            get => _amountContent;

            set
            {
                _amountContent = value;
                AmountLabel.Text = value;
            }
        }

        public Label AmountLabel { get; } = new Label
        {
            Margin = new Thickness(5, 0, 0, 0), 
            Padding = 0, 
            Text = string.Empty, 
            Style = (Style)PrismApplicationBase.Current.Resources["VerySmallBlackLabel"],
            HorizontalTextAlignment = TextAlignment.Start
        };

        private Color _shadingColor;
        public Color ShadingColor
        {
            get => _shadingColor;

            set
            {
                _shadingColor = value;

                if (IsShaded)
                {
                    ShadingBox.Color = ShadingBox.BackgroundColor = value;
                }
                else
                {
                    ShadingBox.Color = ShadingBox.BackgroundColor = Color.Transparent;
                }
            }
        }

        public BoxView ShadingBox { get; } = new BoxView { Margin = 0, CornerRadius = 0 };
    }

    internal sealed class HowInvitesWorkInnerTable
    {
        public List<TableSeparator> Separators { get; } = new List<TableSeparator>();
        public List<TableRow> Rows { get; } = new List<TableRow>();

        /// <summary>
        /// The table always starts with this one separator; null is not checked.
        /// </summary>
        public HowInvitesWorkInnerTable(TableSeparator initialSeparator)
        {
            Separators.Add(initialSeparator);
        }
    }
}
