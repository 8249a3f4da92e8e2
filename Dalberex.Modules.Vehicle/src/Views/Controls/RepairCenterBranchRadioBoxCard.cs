/*
 * Renders a list of service-center branches as single-choice rows grouped under their address
 * detail text, and keeps the chosen branch in the two-way SelectedBranch property. Assigning
 * ItemsSource rebuilds every child: a helper label, then a header per group, then one grid row per
 * branch holding a checkbox, area, details and call views, with separators between rows of the
 * same group. A user toggle arrives in OnCheckedChanged, which unchecks the other boxes, writes
 * SelectedBranch, refreshes the images and raises CheckedChanged and ItemSelectedCommand when the
 * selection really changed. A SelectedBranch set from outside goes through
 * OnSelectedBranchChanged, which only realigns the Checked flags. _checkboxes is the state these
 * handlers share and is refilled on each ItemsSource change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Common;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    using View = Xamarin.Forms.View;
    public sealed class RepairCenterBranchRadioBoxCard : StackLayout
    {

        /// <summary>
        /// The default comes from a creator returning a file name, which Xamarin.Forms turns into
        /// an ImageSource through its implicit string conversion. No propertyChanged callback is
        /// registered, so a new value reaches the checkboxes only on the next UpdateImages call.
        /// </summary>
        public static readonly BindableProperty SelectedImageProperty =
            BindableProperty.Create(nameof(SelectedImage), typeof(ImageSource), typeof(RepairCenterBranchRadioBoxCard), null, BindingMode.OneWay, propertyChanged: null, defaultValueCreator: SelectedImageDefaultValueCreator);

        /// <summary>
        /// Every checkbox starts with this image in CreateServiceCenterCheckbox, and UpdateImages
        /// applies it again to each unchecked box.
        /// </summary>
        public static readonly BindableProperty DeselectedImageProperty =
            BindableProperty.Create(nameof(DeselectedImage), typeof(ImageSource), typeof(RepairCenterBranchRadioBoxCard), null, BindingMode.OneWay, propertyChanged: null, defaultValueCreator: DeselectedImageDefaultValueCreator);
        
        /// <summary>
        /// Two-way so that a selection made by tapping flows back to the binding source;
        /// OnSelectedBranchChanged mirrors a value set from outside onto the checkboxes.
        /// </summary>
        public static readonly BindableProperty SelectedBranchProperty =
            BindableProperty.Create(nameof(SelectedBranch), typeof(ServiceCenterBranches), typeof(RepairCenterBranchRadioBoxCard), null, BindingMode.TwoWay, propertyChanged: OnSelectedBranchChanged);

        /// <summary>
        /// Only assigning a new list runs OnItemsSourceChanged; this class subscribes to no change
        /// notifications of the list itself, so adding to or removing from the same list does not
        /// rebuild the rows.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList<ServiceCenterBranches>), typeof(RepairCenterBranchRadioBoxCard), null, BindingMode.OneWay, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(RepairCenterBranchRadioBoxCard), null, BindingMode.OneWay);

        public ImageSource SelectedImage
        {
            get => (ImageSource)GetValue(SelectedImageProperty);
            set => SetValue(SelectedImageProperty, value);
        }

        public ImageSource DeselectedImage
        {
            get => (ImageSource)GetValue(DeselectedImageProperty);
            set => SetValue(DeselectedImageProperty, value);
        }

        public ServiceCenterBranches SelectedBranch
        {
            get => (ServiceCenterBranches)GetValue(SelectedBranchProperty);
            set => SetValue(SelectedBranchProperty, value);
        }

        public IList<ServiceCenterBranches> ItemsSource
        {
            get => (IList<ServiceCenterBranches>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand ItemSelectedCommand
        {
            get => (ICommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }

        /// <summary>
        /// Filled in creation order during the rebuild, so a checkbox's position here equals the
        /// Index it was given.
        /// </summary>
        private readonly List<CustomCheckbox> _checkboxes = new List<CustomCheckbox>();

        /// <summary>
        /// Raised with the new selection, which is null when every box ends up unchecked, and only
        /// when it differs from the previous one.
        /// </summary>
        public event EventHandler<ServiceCenterBranches> CheckedChanged;

        public RepairCenterBranchRadioBoxCard()
        {
            Margin = new Thickness(0);
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(0);
            Spacing = 0;
        }

        private static ImageSource SelectedImageDefaultValueCreator(BindableObject bindable) => "radio_button_on.png";

        private static ImageSource DeselectedImageDefaultValueCreator(BindableObject bindable) => "radio_button_off.png";

        private static View CreateHelperView() => new Label
        {
            Style = (Style)Application.Current.Resources["DefaultBlackLabel"],
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            Text = AppResource.selectBranch,
        };

        private static View CreateGroupHeader(string text) => new Label
        {
            Style = (Style)Application.Current.Resources["SmallBlackLabel"],
            Opacity = 0.5,
            BackgroundColor = (Color)Application.Current.Resources["SilverColor"],
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            Padding = new Thickness(5),
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            Text = text
        };

        /// <summary>
        /// Text is null so the row shows just the image; Index runs over all groups, not per group.
        /// Checked state is applied afterwards by the re-apply step at the end of
        /// OnItemsSourceChanged.
        /// </summary>
        private static CustomCheckbox CreateServiceCenterCheckbox(RepairCenterBranchRadioBoxCard repairCenterBranchRadioBoxCard, ServiceCenterBranches serviceCenterBranches, int index)
            => new CustomCheckbox
            {
                Data = serviceCenterBranches,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                LabelStyle = (Style)Application.Current.Resources["DefaultBlackLabel"],
                Index = index,
                Text = null,
                ImageSource = repairCenterBranchRadioBoxCard.DeselectedImage
            };

        /// <summary>
        /// Returns null for a null, empty or whitespace name; the caller then leaves grid row 0
        /// without a label, and that Auto-height row stays collapsed.
        /// </summary>
        private static View CreateAreaView(string areaName)
        {
            if (string.IsNullOrWhiteSpace(areaName))
            {
                return null;
            }

            return new Label
            {
                Style = (Style)Application.Current.Resources["LargeBlackLabel"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = areaName
            };
        }

        /// <summary>
        /// Same null rule as CreateAreaView; a null result leaves grid row 1 empty.
        /// </summary>
        private static View CreateAddressDetailsView(string details)
        {
            if (string.IsNullOrWhiteSpace(details))
            {
                return null;
            }

            return new Label
            {
                Style = (Style)Application.Current.Resources["DefaultBlackLabel"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = details
            };
        }

        /// <summary>
        /// Unlike the area and details views this one is always built and always placed, even
        /// without contacts.
        /// </summary>
        private static View CreateCallView(IReadOnlyCollection<ServiceCenterContact> contacts)
        {
            var callContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 5,
                Orientation = StackOrientation.Horizontal
            };

            var callImage = new Image
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Source = (ImageSource)"call.png"
            };

            // Picks the main contact's number, falling back to the first contact when no contact
            // is main or the main one has a null number. Example: contacts [A not main "111", B
            // main "222"] gives "222"; [A not main "111"] gives "111"; a null or empty collection
            // gives null.
            var phoneNumber = contacts?.Count > 0
                ? contacts.FirstOrDefault(contact => contact.IsMain)?.PhoneNumber ?? contacts.First().PhoneNumber
                : null;

            var phoneNumberLabel = new Label
            {
                Style = (Style)Application.Current.Resources["DefaultBlackLabel"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = phoneNumber
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The tap builds a "tel:" URI from the chosen number and hands it to the platform
            // launcher; with a null number the string is just "tel:".
            tapGestureRecognizer.Tapped += async (_, _) => await Launcher.OpenAsync(new Uri(uriString: "tel:" + phoneNumber));

            callContainer.GestureRecognizers.Add(tapGestureRecognizer);
            callContainer.Children.Add(callImage);
            callContainer.Children.Add(phoneNumberLabel);

            return callContainer;
        }

        private static View CreateSeparator() => new BoxView
        {
            Opacity = 0.5,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            Color = (Color)Application.Current.Resources["SilverColor"]
        };

        /// <summary>
        /// Checks each box whose Data equals the new branch under == and unchecks the rest, so a
        /// null value unchecks all. Only boxes whose state differs are touched, keeping redundant
        /// Checked sets away. It changes Checked only; ImageSource is set by UpdateImages, which
        /// runs from OnCheckedChanged.
        /// </summary>
        private static void OnSelectedBranchChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not RepairCenterBranchRadioBoxCard repairCenterBranchRadioBoxCard)
            {
                return;
            }

            var newSelectedBranch = newValue as ServiceCenterBranches;

            foreach (var checkbox in repairCenterBranchRadioBoxCard._checkboxes)
            {
                var shallBeChecked = checkbox.Data == newSelectedBranch;
                if (shallBeChecked != checkbox.Checked)
                {
                    checkbox.Checked = shallBeChecked;
                }
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not RepairCenterBranchRadioBoxCard repairCenterBranchRadioBoxCard)
            {
                return;
            }

            // Detaches OnCheckedChanged from the current checkboxes, found by matching each old
            // list item against their Data, before they are discarded below.
            if (oldValue is IList<ServiceCenterBranches> oldServiceCenterBranches)
            {
                foreach (var checkbox in oldServiceCenterBranches.Select(serviceCenterBranches => repairCenterBranchRadioBoxCard._checkboxes.FirstOrDefault(checkbox => checkbox.Data == serviceCenterBranches)).Where(foundCheckBox => foundCheckBox != null))
                {
                    checkbox.CheckedChanged -= repairCenterBranchRadioBoxCard.OnCheckedChanged;
                }
            }

            // Both collections are emptied before any rebuild, so a null or empty new list leaves
            // the control with no children at all.
            repairCenterBranchRadioBoxCard._checkboxes.Clear();
            repairCenterBranchRadioBoxCard.Children.Clear();

            if (newValue is IList<ServiceCenterBranches> newServiceCenterBranches && newServiceCenterBranches.Count >= 1)
            {
                repairCenterBranchRadioBoxCard.Children.Add(CreateHelperView());
                
                // Groups by the address detail text; a null branch, address or blank detail yields
                // a null key, and those branches are dropped and get no row. GroupBy keeps keys in
                // order of first appearance and items in source order. Example: A("X"), B("Y"),
                // C("X") becomes X:[A, C] then Y:[B], giving checkbox indexes A=0, C=1, B=2.
                var groupedServiceCenterBranches = newServiceCenterBranches.Select(branch => new
                    {
                        branch,
                        rawAddressDetail = branch?.Address?.Details?.ToString()
                    }).Select(item => new
                    {
                        item,
                        addressDetail = !string.IsNullOrWhiteSpace(item.rawAddressDetail) ? item.rawAddressDetail : null
                    }).Where(a => a.addressDetail != null)
                    .GroupBy(a => a.addressDetail, a => a.item.branch)
                    .Select(branchGroup => new Grouping<string, ServiceCenterBranches>(branchGroup.Key, branchGroup));

                // checkboxIndex keeps counting across groups, while serviceCenterIndex restarts at
                // 0 for each group and only drives the separator check.
                var checkboxIndex = 0;
                foreach (var groupedServiceCenterBranch in groupedServiceCenterBranches)
                {
                    var serviceCenterIndex = 0;
                    repairCenterBranchRadioBoxCard.Children.Add(CreateGroupHeader(groupedServiceCenterBranch.Key));
 
                    foreach (var serviceCenterBranch in groupedServiceCenterBranch)
                    {
                        var branchCheckBox = CreateServiceCenterCheckbox(repairCenterBranchRadioBoxCard, serviceCenterBranch, checkboxIndex);
                        branchCheckBox.CheckedChanged += repairCenterBranchRadioBoxCard.OnCheckedChanged;
                        repairCenterBranchRadioBoxCard._checkboxes.Add(branchCheckBox);
                        var areaView = CreateAreaView(serviceCenterBranch.Address?.AreaName);
                        var detailsView = CreateAddressDetailsView(serviceCenterBranch.Address?.Details);
                        var callView = CreateCallView(serviceCenterBranch.Contacts);

                        // Column 0 sizes to the checkbox, which spans all three rows; column 1
                        // takes the remaining width for area, details and call, stacked in rows 0
                        // to 2.
                        var grid = new Grid
                        {
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Center,
                            Padding = new Thickness(0, 5),
                            RowSpacing = 5,
                            ColumnSpacing = 5
                        };

                        // Auto-height rows let an absent area or details label take no space.
                        grid.RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }, // Area
                            new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }, // Details
                            new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) } // Call
                        };
                            
                        grid.ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition{ Width = new GridLength(0, GridUnitType.Auto) },
                            new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                        };

                        Grid.SetRow(branchCheckBox, 0);
                        Grid.SetRowSpan(branchCheckBox, 3);
                        Grid.SetColumn(branchCheckBox, 0);
                        Grid.SetColumnSpan(branchCheckBox, 1);
                        grid.Children.Add(branchCheckBox);

                        if (areaView != null)
                        {
                            Grid.SetRow(areaView, 0);
                            Grid.SetRowSpan(areaView, 1);
                            Grid.SetColumn(areaView, 1);
                            Grid.SetColumnSpan(areaView, 1);
                            grid.Children.Add(areaView);
                        }
                        
                        if (detailsView != null)
                        {
                            Grid.SetRow(detailsView, 1);
                            Grid.SetRowSpan(detailsView, 1);
                            Grid.SetColumn(detailsView, 1);
                            Grid.SetColumnSpan(detailsView, 1);
                            grid.Children.Add(detailsView);
                        }

                        // Call View container
                        Grid.SetRow(callView, 2);
                        Grid.SetRowSpan(callView, 1);
                        Grid.SetColumn(callView, 1);
                        Grid.SetColumnSpan(callView, 1);
                        grid.Children.Add(callView);
                        
                        repairCenterBranchRadioBoxCard.Children.Add(grid);
                
                        serviceCenterIndex++;
                        checkboxIndex++;

                        // A separator follows a row only when more rows remain in its group, so
                        // none appears after a group's last row. Example: a group of two gets a
                        // separator after the first row (2 > 1) but not after the second (2 > 2 is
                        // false).
                        if (groupedServiceCenterBranch.Count() > serviceCenterIndex)
                        {
                            repairCenterBranchRadioBoxCard.Children.Add(CreateSeparator());
                        }
                    }
                }
            }

            // Re-apply selected branch
            OnSelectedBranchChanged(repairCenterBranchRadioBoxCard, repairCenterBranchRadioBoxCard.SelectedBranch, repairCenterBranchRadioBoxCard.SelectedBranch);
        }

        /// <summary>
        /// While true, OnCheckedChanged returns at once, so boxes it unchecks itself do not
        /// re-enter the selection logic; it is set around each single Checked assignment.
        /// </summary>
        private bool _isChangingChildCheckedFromParent;

        /// <summary>
        /// Handles a user toggle and enforces at most one checked box. A box found in _checkboxes
        /// either becomes the sole selection or, when unchecked, clears the selection; a box not
        /// found there clears every box and the selection.
        /// </summary>
        private void OnCheckedChanged(object sender, bool e)
        {
            if (sender is not CustomCheckbox changedBranchCheckBox)
            {
                return;
            }

            if (_isChangingChildCheckedFromParent)
            {
                return;
            }

            var oldSelectedBranch = SelectedBranch;
            var index = _checkboxes.IndexOf(changedBranchCheckBox);

            if (index >= 0)
            {
                // The box was just checked, so every other checked box is turned off, leaving this
                // one the only selection.
                if (changedBranchCheckBox.Checked)
                {
                    foreach (var checkbox in _checkboxes.Where(checkbox => checkbox != changedBranchCheckBox).Where(checkbox => checkbox.Checked))
                    {
                        _isChangingChildCheckedFromParent = true;
                        checkbox.Checked = false;
                        _isChangingChildCheckedFromParent = false;
                    }
                }
                else
                {
                    // The box was just unchecked, so any still-checked box is also turned off and
                    // nothing stays selected.
                    foreach (var checkbox in _checkboxes.Where(checkbox => checkbox.Checked))
                    {
                        _isChangingChildCheckedFromParent = true;
                        checkbox.Checked = false;
                        _isChangingChildCheckedFromParent = false;
                    }
                }

                // Writing SelectedBranch also runs OnSelectedBranchChanged through the property
                // system when the value differs; by then the Checked flags already match, so that
                // pass changes none of them.
                SelectedBranch = changedBranchCheckBox.Checked ? changedBranchCheckBox.Data as ServiceCenterBranches : null;
                UpdateImages();
            }
            else
            {
                // A sender outside _checkboxes cannot represent a current branch, so the whole
                // selection is reset.
                foreach (var checkbox in _checkboxes.Where(checkbox => checkbox.Checked))
                {
                    _isChangingChildCheckedFromParent = true;
                    checkbox.Checked = false;
                    _isChangingChildCheckedFromParent = false;
                }
                
                SelectedBranch = null;
                UpdateImages();
            }

            var newSelectedBranch = SelectedBranch;

            // Notifies only on a real change under !=. Example: re-checking the branch that is
            // already selected leaves old and new equal, so neither the event nor the command
            // fires; unchecking it turns the selection into null and both fire.
            if (oldSelectedBranch != newSelectedBranch)
            {
                CheckedChanged?.Invoke(this, newSelectedBranch);
                // The command is run through the TryExecuteCommand extension without a parameter;
                // listeners needing the branch read SelectedBranch or the event argument.
                ItemSelectedCommand.TryExecuteCommand();
            }
        }

        /// <summary>
        /// Maps each checkbox's current Checked flag to SelectedImage or DeselectedImage, so it
        /// must run after the Checked flags have been settled.
        /// </summary>
        private void UpdateImages()
        {
            foreach (var checkbox in _checkboxes)
            {
                checkbox.ImageSource = checkbox.Checked ? SelectedImage : DeselectedImage;
            }
        }
    }
}
