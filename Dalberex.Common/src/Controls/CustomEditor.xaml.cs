/*
 * Wraps an inner Editor and an error label, tying the editor's text two-way to the Value of a
 * bound ValidatableObject<string>. The constructor sets the bindings and hooks TextChanged, so
 * each text change is handed to ValidationCommand. ValueChanged from the current ValidatableObject
 * refreshes ErrorLabel with its first error. OnValidatableObjectChanged moves that subscription
 * from the old object to the new one on every reassignment. Style, MaxLength and Placeholder
 * forward straight to the inner editor.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Validations;
using Dalberex.Common.Extensions;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CustomEditor : ContentView
    {
        /// <summary>
        /// Appearance of editor.
        /// </summary>
        public Style EditorStyle
        {
            // Plain CLR pass-through to the inner Editor rather than a BindableProperty, so XAML
            // can set it as a value but a binding cannot target it; the same holds for MaxLength
            // and Placeholder.
            get { return TextEditor.Style; }
            set { TextEditor.Style = value; }
        }

        /// <summary>
        /// MaxLength of editor.
        /// </summary>
        public int MaxLength
        {
            get { return TextEditor.MaxLength; }
            set { TextEditor.MaxLength = value; }
        }

        /// <summary>
        /// Placeholder of editor.
        /// </summary>
        public string Placeholder
        {
            get { return TextEditor.Placeholder; }
            set { TextEditor.Placeholder = value; }
        }

        /// <summary>
        /// Reassigning this property runs OnValidatableObjectChanged, which keeps the ValueChanged
        /// subscription on whichever object is current.
        /// </summary>
        public static readonly BindableProperty ValidatableObjectProperty = BindableProperty.Create(
           propertyName: nameof(ValidatableObject),
           returnType: typeof(ValidatableObject<string>),
           declaringType: typeof(CustomEditor),
           propertyChanged: OnValidatableObjectChanged);

        public ValidatableObject<string> ValidatableObject
        {
            get { return (ValidatableObject<string>)GetValue(ValidatableObjectProperty); }
            set { SetValue(ValidatableObjectProperty, value); }
        }

        public static readonly BindableProperty ValidationCommandProperty = BindableProperty.Create(
           propertyName: nameof(ValidationCommand),
           returnType: typeof(ICommand),
           declaringType: typeof(CustomEditor),
           propertyChanged: OnValidationCommandChanged);

        public ICommand ValidationCommand
        {
            get
            {
                return (ICommand)GetValue(ValidationCommandProperty);
            }
            set
            {
                SetValue(ValidationCommandProperty, value);
            }
        }

        public static readonly BindableProperty SubmitCommandProperty = BindableProperty.Create(
          propertyName: nameof(SubmitCommand),
          returnType: typeof(ICommand),
          declaringType: typeof(CustomEditor),
          propertyChanged: OnSubmitCommandChanged);

        public ICommand SubmitCommand
        {
            get
            {
                return (ICommand)GetValue(SubmitCommandProperty);
            }
            set
            {
                SetValue(SubmitCommandProperty, value);
            }
        }

        public CustomEditor()
        {
            InitializeComponent();

            // The path is resolved against this control, so swapping ValidatableObject re-points
            // the editor text at the new object's Value, and typing writes back into it.
            TextEditor.SetBinding(Editor.TextProperty, new Binding(nameof(ValidatableObject) + "." + nameof(ValidatableObject.Value), BindingMode.TwoWay, null, null, null, this));
            // Forwards this control's SubmitCommand to the editor's attached SubmitCommand
            // property, so consumers bind only to CustomEditor.
            TextEditor.SetBinding(EditorExtension.SubmitCommandProperty, new Binding(nameof(SubmitCommand), source: this));
            // Fires for typed text and for text pushed in from Value through the two-way binding.
            TextEditor.TextChanged += OnTextEditorTextChanged;
        }

        static void OnValidatableObjectChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Old and new values are checked separately, so a null on either side only skips that
            // step; setting null just unsubscribes.
            if (bindable is not CustomEditor control)
                return;

            // Without this unsubscribe, a replaced object would keep overwriting this control's
            // ErrorLabel.
            if (oldValue is ValidatableObject<string> validatableObject)
                validatableObject.ValueChanged -= control.ValidatableObject_ValueChanged;

            if (newValue is ValidatableObject<string> newValidatableObject)
                newValidatableObject.ValueChanged += control.ValidatableObject_ValueChanged;
        }

        static void OnValidationCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        static void OnSubmitCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        void ValidatableObject_ValueChanged(object sender, Core.FE.XAM.Validations.Abstractions.Models.ValidatableObjectValueChangedEventArgs<string> e)
        {
            // Shows only the first error; FirstOrDefault gives null when Errors is empty, which
            // clears the label.
            ErrorLabel.Text = ValidatableObject.Errors.FirstOrDefault();
        }

        void OnTextEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            // Goes through TryExecuteCommand rather than calling Execute directly on the bound
            // command.
            ValidationCommand.TryExecuteCommand();
        }
    }
}
