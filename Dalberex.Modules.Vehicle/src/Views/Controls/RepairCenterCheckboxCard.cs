/*
 * Shows a bound list of service centers as stacked rows. Each row is a grid holding a checkbox
 * image, the center's name, a direct-billing or pay-and-reimburse badge, a branch count and a
 * direction arrow. Assigning ItemsSource runs OnItemsSourceChanged, which tears down the previous
 * rows and builds one grid per item, reading SelectedItems by position for each row's starting
 * checked state. A checkbox change goes to OnCheckedChanged, which writes the new value into
 * SelectedItems at the checkbox's index, swaps its image and runs ItemSelectedCommand. Tapping a
 * row stores that row's index in TappedItemIndex and then runs ItemTappedCommand. SelectedItems
 * and LabelStyle need their values before ItemsSource is assigned, because rows read them only
 * while being built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Controls;
using Dalberex.Common.Enums;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Commands;
using Prism.Ioc;
using Xamarin.Forms;
using CommandExtensions = Core.FE.XAM.Extensions.CommandExtensions;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    /// <summary>
    /// The card's own children are the rows. Each row is a Grid holding one CustomCheckbox, and
    /// both the unsubscribe pass and the tap handler find the checkbox by that shape.
    /// </summary>
    public sealed class RepairCenterCheckboxCard : StackLayout
    {
        #region -- BindableProperty --

        /// <summary>
        /// Holds one flag per item, matched to rows by position, so entry 0 belongs to the first
        /// element of ItemsSource. No change callback is registered, so replacing this collection
        /// after the rows exist does not redraw their checked state.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems),
                                                                                                typeof(ObservableCollection<bool>),
                                                                                                typeof(CustomCheckboxGroup),
                                                                                                default);

        public static readonly BindableProperty RadioGroupThemeProperty = BindableProperty.Create(nameof(RadioGroupTheme),
                                                                                                  typeof(RadioGroupTheme),
                                                                                                  typeof(CustomCheckboxGroup),
                                                                                                  RadioGroupTheme.Grayscale);

        #endregion

        #region -- Public properties --

        public ObservableCollection<bool> SelectedItems
        {
            get => (ObservableCollection<bool>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public RadioGroupTheme RadioGroupTheme
        {
            get => (RadioGroupTheme)GetValue(RadioGroupThemeProperty);
            set => SetValue(RadioGroupThemeProperty, value);
        }

        /// <summary>
        /// A plain property, not bindable. It is copied into each CustomCheckbox only when rows are
        /// built, so a value set after ItemsSource has no effect on existing rows.
        /// </summary>
        public Style LabelStyle { get; set; }


        private static readonly ImageSource _selectedColored = "radio_button_on.png";
        /// <summary>
        /// Image for a checked row. Both row building and OnCheckedChanged choose between this and
        /// DeselectedImage from the checked state.
        /// </summary>
        public static readonly BindableProperty SelectedImageProperty = BindableProperty.Create(nameof(SelectedImage),
                                                                                                typeof(ImageSource),
                                                                                                typeof(CustomCheckboxGroup),
                                                                                                _selectedColored);

        public ImageSource SelectedImage
        {
            get => (ImageSource)GetValue(SelectedImageProperty);
            set => SetValue(SelectedImageProperty, value);
        }

        private static readonly ImageSource _deselectedColored = "radio_button_off.png";
        public static readonly BindableProperty DeselectedImageProperty = BindableProperty.Create(nameof(DeselectedImage),
                                                                                                  typeof(ImageSource),
                                                                                                  typeof(CustomCheckboxGroup),
                                                                                                  _deselectedColored);

        public ImageSource DeselectedImage
        {
            get => (ImageSource)GetValue(DeselectedImageProperty);
            set => SetValue(DeselectedImageProperty, value);
        }

        public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding),
                                                                                                     typeof(string),
                                                                                                     typeof(CustomCheckboxGroup),
                                                                                                     nameof(ServiceCenters.Name));

        public string ItemDisplayBinding
        {
            get => (string)GetValue(ItemDisplayBindingProperty);
            set => SetValue(ItemDisplayBindingProperty, value);
        }

        /// <summary>
        /// Evaluated once, when the class is first initialized. The culture manager is resolved
        /// from the Prism container; a right-to-left culture gets the left-pointing arrow and any
        /// other culture the right-pointing one. Every row shares this value, and the container
        /// must already resolve ICultureManager when the class is first used.
        /// </summary>
        private static readonly ImageSource _rightImageDefault = ContainerLocator.Container
                                                                    .Resolve<Core.FE.XAM.Managers.Abstractions.Interfaces.ICultureManager>()
                                                                    .CurrentCulture.TextInfo.IsRightToLeft
                                                                    ? "left_arrow.png"
                                                                    : "right_arrow.png";

        #endregion

        #region -- Public events --

        public event EventHandler<int> CheckedChanged;

        #endregion

        #region -- Constructor --

        public RepairCenterCheckboxCard()
        {
            // Gives a fresh card a collection, since OnCheckedChanged reads Count with no null
            // check. An empty collection leaves every row unchecked, and no toggle is recorded
            // until the collection holds entries up to that row's index.
            SelectedItems = new ObservableCollection<bool>();
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Assigning a different list runs OnItemsSourceChanged and rebuilds every row. Adding to
        /// or removing from the same list does not, since only the property value is observed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
                                                                                              typeof(IList),
                                                                                              typeof(CustomCheckboxGroup),
                                                                                              default(IList),
                                                                                              BindingMode.TwoWay,
                                                                                              propertyChanged: OnItemsSourceChanged);

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Stays -1 until a row is tapped. The tap handler then sets it to the tapped row's
        /// checkbox index.
        /// </summary>
        public static readonly BindableProperty TappedItemIndexProperty = BindableProperty.Create(nameof(TappedItemIndex),
                                                                                                  typeof(int),
                                                                                                  typeof(CustomCheckboxGroup),
                                                                                                  -1,
                                                                                                  BindingMode.TwoWay);

        public int TappedItemIndex
        {
            get => (int)GetValue(TappedItemIndexProperty);
            set => SetValue(TappedItemIndexProperty, value);
        }

        /// <summary>
        /// Run on a row tap, after TappedItemIndex has been updated, so the command can read the
        /// tapped row from that property.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand),
                                                                                                    typeof(DelegateCommand),
                                                                                                    typeof(CustomCheckboxGroup),
                                                                                                    null,
                                                                                                    BindingMode.Default,
                                                                                                    propertyChanged: null);

        public DelegateCommand ItemTappedCommand
        {
            get => (DelegateCommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        /// <summary>
        /// Run from OnCheckedChanged after SelectedItems has been updated, so the command sees the
        /// new selection.
        /// </summary>
        public static readonly BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand),
                                                                                                      typeof(DelegateCommand),
                                                                                                      typeof(CustomCheckboxGroup),
                                                                                                      null,
                                                                                                      BindingMode.Default,
                                                                                                      propertyChanged: null);

        public DelegateCommand ItemSelectedCommand
        {
            get => (DelegateCommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }

        /// <summary>
        /// Rebuilds all rows from scratch each time; no row from a previous list is reused.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static and shared by every instance, so the card being changed is
            // taken from bindable.
            if (!(bindable is RepairCenterCheckboxCard checkboxCard))
            {
                return;
            }

            // Detaches OnCheckedChanged from the old checkboxes before dropping them, so discarded
            // rows can no longer write into SelectedItems or run ItemSelectedCommand.
            foreach (var grid in checkboxCard.Children.OfType<Grid>())
            {
                foreach (var checkbox in grid.Children.OfType<CustomCheckbox>())
                {
                    checkbox.CheckedChanged -= checkboxCard.OnCheckedChanged;
                }
            }

            checkboxCard.Children.Clear();

            // A null or non-list value leaves the card with no rows.
            if (!(newValue is IList list))
            {
                return;
            }

            // The index ties each row to its position in the list, to its SelectedItems entry and
            // to the separator check.
            int index = 0;
            // The foreach casts each element to ServiceCenters, so every element must be one, or
            // an InvalidCastException is thrown. A null element fails later at item.Name.
            foreach (ServiceCenters item in list)
            {
                // The three rows are the name, then the badge and branch count, then a one-unit
                // separator line. The five columns are the checkbox, then the name and badge, then
                // a star spacer that takes the leftover width and pushes the branch count and
                // arrow to the trailing edge, then those two.
                var grid = new Grid
                {
                    Margin = new Thickness(0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = 0,

                    RowSpacing = 10,
                    ColumnSpacing = 10,

                    RowDefinitions = new RowDefinitionCollection
                                     {
                                         new()
                                         {
                                             Height = GridLength.Auto
                                         },
                                         new()
                                         {
                                             Height = GridLength.Auto
                                         },
                                         new()
                                         {
                                             Height = new GridLength(1, GridUnitType.Absolute)
                                         },
                                     },
                    ColumnDefinitions = new ColumnDefinitionCollection
                                        {
                                            new()
                                            {
                                                Width = GridLength.Auto
                                            },
                                            new()
                                            {
                                                Width = GridLength.Auto
                                            },
                                            new()
                                            {
                                                Width = new GridLength(1, GridUnitType.Star)
                                            },
                                            new()
                                            {
                                                Width = GridLength.Auto
                                            },
                                            new()
                                            {
                                                Width = GridLength.Auto
                                            }
                                        }
                };

                // Index lets OnCheckedChanged and the tap handler map the checkbox back to its
                // item. The checkbox carries no text because the name is a separate label.
                var radioButton = new CustomCheckbox
                {
                    Index = index,
                    Text = string.Empty,
                    LabelStyle = checkboxCard.LabelStyle
                };

                bool isItemSelected = false;
                // Reads a flag only when one exists at this position. With SelectedItems holding
                // [true] and three items, row 0 starts checked and rows 1 and 2 start unchecked.
                if (checkboxCard.SelectedItems != null &&
                    checkboxCard.SelectedItems.Count > index &&
                    checkboxCard.SelectedItems[index])
                {
                    isItemSelected = true;
                }

                radioButton.Checked = isItemSelected;
                radioButton.ImageSource = isItemSelected ? checkboxCard.SelectedImage : checkboxCard.DeselectedImage;

                // Subscribed after Checked is set, so any change event raised by that starting
                // assignment does not reach OnCheckedChanged.
                radioButton.CheckedChanged += checkboxCard.OnCheckedChanged;

                // Application.Current.Resources must contain LargeBlackLabel and the other style
                // and color keys used below, because these indexer lookups have no fallback.
                var checkBoxLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LargeBlackLabel"]!,
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = 0,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = item.Name,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };

                var directBillingOrImbursment = new StackLayout()
                {
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = 0,
                    Spacing = 5,
                    Orientation = StackOrientation.Horizontal
                };


                // DirectBilling picks the badge. True gives the red icon with the primary-style
                // direct-billing text; false gives the purple icon with the secondary-style
                // pay-and-reimburse text.
                if (item.DirectBilling)
                {
                    directBillingOrImbursment.Children.Add(new Image
                    {
                        Source = "direct_billing_red",
                        WidthRequest = 18,
                        HeightRequest = 18,
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    });

                    directBillingOrImbursment.Children.Add(new Label
                    {
                        Style = (Style)Application.Current.Resources["DefaultPrimaryLabel"]!,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = AppResource.directBilling,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        MaxLines = 1
                    });
                }
                else
                {
                    directBillingOrImbursment.Children.Add(new Image
                    {
                        Source = "pay_and_reimburse_purple.png",
                        WidthRequest = 18,
                        HeightRequest = 18,
                        Margin = 0,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    });

                    directBillingOrImbursment.Children.Add(new Label
                    {
                        Style = (Style)Application.Current.Resources["DefaultSecondaryLabel"]!,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = AppResource.payAndReimburse,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        MaxLines = 1
                    });
                }

                // A null branch list counts as zero.
                var branchesCount = item.ServiceCenterBranches?.Count ?? 0;

                string branchesText = "";

                // Zero and counts above one use the plural branchesCount text, and exactly one
                // uses the singular BranchCount text. For example, 0 and 3 take the plural and 1
                // takes the singular.
                if (branchesCount == 0 || branchesCount > 1)
                {
                    branchesText = $"{branchesCount}  {AppResource.branchesCount}";
                }
                else
                {
                    branchesText = $"{branchesCount} {AppResource.BranchCount}";
                }

                var branchesLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["DefaultDarkGrayLabel"]!,
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = 0,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = branchesText,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };

                // Every row uses the arrow chosen once in _rightImageDefault.
                var rightArrowImage = new Image
                {
                    Margin = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = _rightImageDefault
                };

                BoxView? seperatorBoxView = null;
                // Only rows before the last get a separator. With three items, rows 0 and 1 get
                // one and row 2 does not, though its one-unit third grid row is still reserved.
                if (index < list.Count - 1)
                {
                    seperatorBoxView = new BoxView
                    {
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        Color = (Color)Application.Current.Resources["SilverColor"]
                    };
                }

                // The checkbox and arrow span both text rows, so they sit beside the name and
                // badge. The name goes above the badge in column 1, and the branch count sits in
                // column 3, past the spacer.
                Grid.SetRow(radioButton, 0);
                Grid.SetRowSpan(radioButton, 2);
                Grid.SetColumn(radioButton, 0);
                Grid.SetColumnSpan(radioButton, 1);

                Grid.SetRow(checkBoxLabel, 0);
                Grid.SetRowSpan(checkBoxLabel, 1);
                Grid.SetColumn(checkBoxLabel, 1);
                Grid.SetColumnSpan(checkBoxLabel, 1);

                Grid.SetRow(directBillingOrImbursment, 1);
                Grid.SetRowSpan(directBillingOrImbursment, 1);
                Grid.SetColumn(directBillingOrImbursment, 1);
                Grid.SetColumnSpan(directBillingOrImbursment, 1);

                Grid.SetRow(branchesLabel, 1);
                Grid.SetRowSpan(branchesLabel, 1);
                Grid.SetColumn(branchesLabel, 3);
                Grid.SetColumnSpan(branchesLabel, 1);

                Grid.SetRow(rightArrowImage, 0);
                Grid.SetRowSpan(rightArrowImage, 2);
                Grid.SetColumn(rightArrowImage, 4);
                Grid.SetColumnSpan(rightArrowImage, 1);

                if (seperatorBoxView != null)
                {
                    // The separator spans all five columns, so the line runs the full width of the
                    // row.
                    Grid.SetRow(seperatorBoxView, 2);
                    Grid.SetRowSpan(seperatorBoxView, 1);
                    Grid.SetColumn(seperatorBoxView, 0);
                    Grid.SetColumnSpan(seperatorBoxView, 5);
                }

                grid.Children.Add(radioButton);
                grid.Children.Add(checkBoxLabel);
                grid.Children.Add(directBillingOrImbursment);
                grid.Children.Add(branchesLabel);
                grid.Children.Add(rightArrowImage);

                if (seperatorBoxView != null)
                {
                    grid.Children.Add(seperatorBoxView);
                }

                // The recognizer is attached to the grid, so sender is the row grid, and its first
                // CustomCheckbox identifies which item was tapped.
                var tapGestureRecognizer = new TapGestureRecognizer();

                tapGestureRecognizer.Tapped += (sender, e) =>
                {
                    if (!(sender is Grid { } tappedGrid))
                    {
                        return;
                    }

                    var selectedCheckbox = tappedGrid.Children.OfType<CustomCheckbox>().FirstOrDefault();
                    if (selectedCheckbox == null)
                    {
                        return;
                    }

                    // TappedItemIndex is written before the command runs, so the command reads the
                    // row just tapped rather than the previous one.
                    checkboxCard.TappedItemIndex = selectedCheckbox.Index;
                    CommandExtensions.TryExecuteCommand(checkboxCard.ItemTappedCommand);
                };

                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // Rows are added in list order, so a row's child position matches its index.
                checkboxCard.Children.Add(grid);

                index++;
            }
        }

        /// <summary>
        /// Handles a checkbox toggle. The value e is the new checked state, and the checkbox's
        /// Index selects which SelectedItems entry to overwrite.
        /// </summary>
        private void OnCheckedChanged(object sender, bool e)
        {
            if (!(sender is CustomCheckbox { } checkbox))
            {
                return;
            }

            // Scans SelectedItems for the entry at the checkbox's index. For a checkbox with Index
            // 2 and four entries, only entry 2 is set. If SelectedItems holds no entry at that
            // index, nothing is written and the image is left as it was.
            for (var i = 0; i < SelectedItems.Count; i++)
            {
                if (!checkbox.Index.Equals(i))
                {
                    continue;
                }

                SelectedItems[i] = e;
                // The image follows checkbox.Checked, the same state used to choose the image when
                // rows are built.
                checkbox.ImageSource = checkbox.Checked ? SelectedImage : DeselectedImage;
            }

            // Runs after the write-back whether or not an entry matched, and does nothing when no
            // command is bound.
            ItemSelectedCommand?.Execute();
        }

        #endregion
    }
}
