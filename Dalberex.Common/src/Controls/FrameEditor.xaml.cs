/*
 * Hosts a text editor inside a layout and exposes two Prism commands and a validated string as
 * bindable properties for a page to bind. Style, max length and placeholder are passed straight
 * through to the TextEditor control. The constructor points the layout's bindings at this control
 * itself.
 */
using Core.FE.XAM.Validations;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrameEditor : ContentView
    {
        public static readonly BindableProperty SubmitCommandProperty =
           BindableProperty.Create(nameof(SubmitCommand), typeof(DelegateCommand), typeof(FrameEditor));
        public DelegateCommand SubmitCommand
        {
            get => (DelegateCommand)GetValue(SubmitCommandProperty);
            set => SetValue(SubmitCommandProperty, value);
        }
        public static readonly BindableProperty ValidationCommandProperty =
            BindableProperty.Create(nameof(ValidationCommand), typeof(DelegateCommand), typeof(FrameEditor));
        public DelegateCommand ValidationCommand
        {
            get => (DelegateCommand)GetValue(ValidationCommandProperty);
            set => SetValue(ValidationCommandProperty, value);
        }
        /// <summary>
        /// Defaults to two-way binding, so a value set from inside the control flows back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty ValidatableObjectProperty =
            BindableProperty.Create(nameof(ValidatableObject), typeof(ValidatableObject<string>), typeof(FrameEditor), null, BindingMode.TwoWay);
        /// <summary>
        /// These are plain properties, not bindable ones, so they cannot be data-bound, and they
        /// read TextEditor, which exists only after InitializeComponent.
        /// </summary>
        public Style EditorStyle { get => TextEditor.Style; set => TextEditor.Style = value; }
        public int MaxLength { get => TextEditor.MaxLength; set => TextEditor.MaxLength = value; }
        public string Placeholder { get => TextEditor.Placeholder; set => TextEditor.Placeholder = value; }

        public ValidatableObject<string> ValidatableObject
        {
            get => (ValidatableObject<string>)GetValue(ValidatableObjectProperty);
            set => SetValue(ValidatableObjectProperty, value);
        }
        public FrameEditor()
        {
            InitializeComponent();
            // Only LayoutContent gets this context; the view's own BindingContext stays inherited,
            // so a page's bindings to SubmitCommand and the other properties still resolve against
            // its view model.
            LayoutContent.BindingContext = this;

        }
    }
}
