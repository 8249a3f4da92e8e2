/*
 * Implements a Xamarin.Forms card view that shows an inspection image and reports taps by index.
 * Bindable properties carry the image, a two-way validatable image path, and tap and validation
 * commands from the parent page. The inner CardContainer binds to the control itself, so the XAML
 * reads these properties directly. Tapping runs CardTappedCommand, which raises CheckedChanged
 * with this card's Index.
 */
using System;
using Core.FE.XAM.Validations;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DynamicImageBoxControl : ContentView
    {
        public DynamicImageBoxControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates CardContainer. The control's own
            // BindingContext is left to the parent, so outer bindings still resolve against the
            // page.
            CardContainer.BindingContext = this;
        }

        public static readonly BindableProperty InspectionImageProperty =
            BindableProperty.Create(nameof(InspectionImage), typeof(ImageSource), typeof(DynamicImageBoxControl));

        /// <summary>
        /// Plain CLR property, not bindable, so it cannot be set through a binding; it is the value
        /// CheckedChanged reports.
        /// </summary>
        public int Index { get; set; }

        public ImageSource InspectionImage
        {
            get => (ImageSource) GetValue(InspectionImageProperty);
            set => SetValue(InspectionImageProperty, value);
        }

        /// <summary>
        /// Defaults to TwoWay, so changes made inside the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty InspectionImagePathProperty =
            BindableProperty.Create(nameof(InspectionImagePath), typeof(ValidatableObject<string>),
                typeof(DynamicImageBoxControl), default(ValidatableObject<string>), BindingMode.TwoWay);

        public ValidatableObject<string> InspectionImagePath
        {
            get => (ValidatableObject<string>) GetValue(InspectionImagePathProperty);
            set => SetValue(InspectionImagePathProperty, value);
        }

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(DelegateCommand), typeof(DynamicImageBoxControl), default(DelegateCommand));

        public DelegateCommand TappedCommand
        {
            get => (DelegateCommand) GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
        public static readonly BindableProperty ValidateInspectionImageCommandProperty =
            BindableProperty.Create(nameof(ValidateInspectionImageCommand), typeof(DelegateCommand), typeof(DynamicImageBoxControl), default(DelegateCommand));

        public DelegateCommand ValidateInspectionImageCommand
        {
            get => (DelegateCommand) GetValue(ValidateInspectionImageCommandProperty);
            set => SetValue(ValidateInspectionImageCommandProperty, value);
        }

        /// <summary>
        /// Each read builds a new command, which reads Index when it runs; with no subscribers it
        /// does nothing.
        /// </summary>
        public DelegateCommand CardTappedCommand
        {
            get => new DelegateCommand(() =>
            {
                CheckedChanged?.Invoke(this, Index);
            });
        }

        public event EventHandler<int> CheckedChanged;
    }
}
