/*
 * Three controls built in code. TextWithIconView copies two bindable properties onto a child image
 * and label whenever they change. RepairCenterRadioBoxCard rebuilds all its children whenever its
 * item source or grouping flag changes. It turns each branch of each service center into a radio
 * button that writes the chosen center and branch back through two-way properties.
 * UseCurrentLocation wraps one button that runs a bindable command.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    public sealed class TextWithIconView : StackLayout
    {
        /// <summary>
        /// The change callback is the only link between the stored value and the inner image, so
        /// the image updates only when a different value is set.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(TextWithIconView), propertyChanged: (bindable, _, value) => ((TextWithIconView)bindable)._icon.Source = (ImageSource)value);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TextWithIconView), propertyChanged: (bindable, _, value) => ((TextWithIconView)bindable)._label.Text = (string)value);

        /// <summary>
        /// The fixed 16-unit width keeps the icon small, and it is added before the label, so it
        /// sits on the left of the horizontal row.
        /// </summary>
        private readonly Image _icon = new Image { WidthRequest = 16 };
        private readonly Label _label = new Label();

        public TextWithIconView()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(_icon);
            Children.Add(_label);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public sealed class RepairCenterRadioBoxCard : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepairCenterRadioBoxCard), propertyChanged: (bindable, _, __) => ((RepairCenterRadioBoxCard)bindable).Rebuild());

        /// <summary>
        /// Both selection properties default to TwoWay, so a radio tap reaches the bound source
        /// without the binding asking for it.
        /// </summary>
        public static readonly BindableProperty SelectedServiceCenterProperty =
            BindableProperty.Create(nameof(SelectedServiceCenter), typeof(ServiceCenters), typeof(RepairCenterRadioBoxCard), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedServiceCenterBranchProperty =
            BindableProperty.Create(nameof(SelectedServiceCenterBranch), typeof(ServiceCenterBranches), typeof(RepairCenterRadioBoxCard), null, BindingMode.TwoWay);

        /// <summary>
        /// Toggling grouping rebuilds, so headers appear or disappear. LabelStyle has no callback,
        /// so a new style only reaches the header labels on the next rebuild.
        /// </summary>
        public static readonly BindableProperty IsGroupedProperty =
            BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(RepairCenterRadioBoxCard), false, propertyChanged: (bindable, _, __) => ((RepairCenterRadioBoxCard)bindable).Rebuild());

        public static readonly BindableProperty LabelStyleProperty =
            BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(RepairCenterRadioBoxCard));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ServiceCenters SelectedServiceCenter
        {
            get => (ServiceCenters)GetValue(SelectedServiceCenterProperty);
            set => SetValue(SelectedServiceCenterProperty, value);
        }

        public ServiceCenterBranches SelectedServiceCenterBranch
        {
            get => (ServiceCenterBranches)GetValue(SelectedServiceCenterBranchProperty);
            set => SetValue(SelectedServiceCenterBranchProperty, value);
        }

        public bool IsGrouped
        {
            get => (bool)GetValue(IsGroupedProperty);
            set => SetValue(IsGroupedProperty, value);
        }

        public Style LabelStyle
        {
            get => (Style)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }

        /// <summary>
        /// Every child is recreated, including the radios and their handlers. New radios start
        /// unchecked whatever the selection properties currently hold.
        /// </summary>
        private void Rebuild()
        {
            Children.Clear();
            // A null source yields no rows, and OfType skips items that are not ServiceCenters.
            // Example: two centers with 2 and 1 branches and IsGrouped true give header, radio,
            // radio, header, radio.
            foreach (var center in ItemsSource?.OfType<ServiceCenters>() ?? Enumerable.Empty<ServiceCenters>())
            {
                if (IsGrouped)
                {
                    Children.Add(new Label { Text = center.Name, Style = LabelStyle });
                }

                foreach (var branch in center.ServiceCenterBranches ?? new List<ServiceCenterBranches>())
                {
                    // The card's own hash code is the group name for every radio, so the branches
                    // of all centers form one exclusive group. A branch with a null address shows
                    // as "Name - ".
                    var radio = new RadioButton { Content = $"{center.Name} - {branch.Address?.AreaName}", GroupName = GetHashCode().ToString() };
                    // Only the change to checked writes back; the unchecked event on the previous
                    // radio is ignored. The center is set before the branch, so a listener on the
                    // center still sees the old branch.
                    radio.CheckedChanged += (_, args) =>
                    {
                        if (args.Value)
                        {
                            SelectedServiceCenter = center;
                            SelectedServiceCenterBranch = branch;
                        }
                    };
                    Children.Add(radio);
                }
            }
        }
    }
}

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.BasicSearchScreens.Controls
{
    using System.Windows.Input;

    public sealed class UseCurrentLocation : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UseCurrentLocation));

        public UseCurrentLocation()
        {
            var button = new Button { Text = Dalberex.Modules.Vehicle.Resources.AppResource.chooseLocation };
            // The click passes null as the parameter, does nothing when no command is bound and
            // does not consult CanExecute.
            button.Clicked += (_, __) => Command?.Execute(null);
            Content = button;
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
