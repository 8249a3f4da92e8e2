/*
 * A tappable checkbox view whose state lives in the bindable Checked property. A tap inverts
 * Checked, and Checked's change callback raises CheckedChanged with the new value, so setting
 * Checked in code or through a binding notifies subscribers the same way as a tap. The other
 * bindable properties only hold values. CustomCheckboxGroup builds these checkboxes, sets Index,
 * Text and LabelStyle, and listens to CheckedChanged to keep its list of selections in step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    public sealed partial class CustomCheckbox : ContentView
    {
        #region - Public properties -
        /// <summary>
        /// Position of this checkbox within a CustomCheckboxGroup. The group compares it with
        /// entries of its SelectedItems list, so it must match the item's place in the group's
        /// ItemsSource.
        /// </summary>
        public int Index { get; set; }
        public object Data { get; set; }
        /// <summary>
        /// Forwards to the CheckboxLabel element, so the style is stored on that label and is not a
        /// bindable property of this view.
        /// </summary>
        public Style LabelStyle
        {
            get { return CheckboxLabel.Style; }
            set { CheckboxLabel.Style = value; }
        }
        #endregion

        #region - Bindable Properties -

        /// <summary>
        /// Bindable properties only run their change callback when the value actually changes, so
        /// CheckedChanged is not raised when Checked is set to the value it already has.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CustomCheckbox), propertyChanged: OnCheckedPropertyChanged);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomCheckbox));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty SecondTitleProperty = BindableProperty.Create(nameof(SecondTitle), typeof(string), typeof(CustomCheckbox));

        public string SecondTitle
        {
            get { return (string)GetValue(SecondTitleProperty); }
            set { SetValue(SecondTitleProperty, value); }
        }

        public static readonly BindableProperty IsUnderLineProperty = BindableProperty.Create(nameof(IsUnderLine), typeof(bool), typeof(CustomCheckbox));

        public bool IsUnderLine
        {
            get { return (bool)GetValue(IsUnderLineProperty); }
            set { SetValue(IsUnderLineProperty, value); }
        }

        public static readonly BindableProperty SubTextProperty = BindableProperty.Create(nameof(SubText), typeof(string), typeof(CustomCheckbox));

        public string SubText
        {
            get { return (string)GetValue(SubTextProperty); }
            set { SetValue(SubTextProperty, value); }
        }

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomCheckbox));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public static readonly BindableProperty HasFawryLogoProperty = BindableProperty.Create(nameof(HasFawryLogo), typeof(bool), typeof(CustomCheckbox));

        public bool HasFawryLogo
        {
            get { return (bool)GetValue(HasFawryLogoProperty); }
            set { SetValue(HasFawryLogoProperty, value); }
        }

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(System.Windows.Input.ICommand), typeof(CustomCheckbox));

        public System.Windows.Input.ICommand TapCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        #endregion

        #region - Observers -

        /// <summary>
        /// Carries the new Checked value. It is raised for every change of Checked, whether from a
        /// tap, from code or from a binding.
        /// </summary>
        public event System.EventHandler<bool> CheckedChanged;

        #endregion

        #region - Overrides -  

        public CustomCheckbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static change callback of CheckedProperty. It casts the bindable object back to a
        /// CustomCheckbox and raises that instance's CheckedChanged with the new bool.
        /// </summary>
        private static void OnCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CustomCheckbox c && oldValue is bool && newValue is bool isChecked)
            {
                c.CheckedChanged?.Invoke(c, isChecked);
            }
        }

        #endregion

        /// <summary>
        /// Inverts Checked. The property's change callback then raises CheckedChanged, which for a
        /// checkbox inside a group updates the group's SelectedItems.
        /// </summary>
        void OnCheckboxTapped(object sender, System.EventArgs e)
        {
            Checked = !Checked;
        }
    }
}
