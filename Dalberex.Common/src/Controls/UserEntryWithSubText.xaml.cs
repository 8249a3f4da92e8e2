/*
 * A Xamarin.Forms view that combines a text entry with a title, sub-text, an optional tappable
 * image and a border, and exposes commands and a validatable value for binding. Placeholder,
 * IsPassword, MaxLength, EntryStyle and NextFocus are plain properties that read and write the
 * inner TextEntry directly. The other settings are bindable properties that the inner layout binds
 * to, because the constructor makes the control itself the layout's binding context. Changing
 * ImageSource recomputes ImageVisibility through a property-changed callback. NextFocus chains
 * controls by storing the next control's inner entry and finding its owner again by walking up the
 * parent chain.
 */
using System.Linq;
using Dalberex.Common.Extensions;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserEntryWithSubText : ContentView
    {
        public static readonly BindableProperty SubmitCommandProperty = BindableProperty.Create(nameof(SubmitCommand),
            typeof(DelegateCommand),
            typeof(UserEntryWithSubText)
        );
        public static readonly BindableProperty ImageCommandProperty = BindableProperty.Create(nameof(ImageCommand),
            typeof(DelegateCommand),
            typeof(UserEntryWithSubText)
        );
        /// <summary>
        /// The change callback keeps ImageVisibility in step with this value, so callers normally
        /// set only the image and not the visibility flag.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(UserEntryWithSubText), null, propertyChanged: OnImageSourceChanged);
        public static readonly BindableProperty EntryTitleProperty = BindableProperty.Create(nameof(EntryTitle),
            typeof(string),
            typeof(UserEntryWithSubText)
        );
        public static readonly BindableProperty SubTextProperty = BindableProperty.Create(nameof(SubText),
            typeof(string),
            typeof(UserEntryWithSubText)
        );
		public static readonly BindableProperty ImageVisibilityProperty = BindableProperty.Create(nameof(ImageVisibility),
            typeof(bool),
            typeof(UserEntryWithSubText),
			false,
            defaultBindingMode: BindingMode.OneWay
        );
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(UserEntryWithSubText), defaultValue: Keyboard.Default, defaultBindingMode: BindingMode.OneWay);
		public static readonly BindableProperty ValidationCommandProperty = BindableProperty.Create(nameof(ValidationCommand),
            typeof(DelegateCommand),
            typeof(UserEntryWithSubText)
        );
		/// <summary>
		/// TwoWay by default, so a ValidatableObject assigned from inside the control also flows
		/// back to the bound source.
		/// </summary>
		public static readonly BindableProperty ValidatableObjectProperty = BindableProperty.Create(nameof(ValidatableObject),
            typeof(Core.FE.XAM.Validations.ValidatableObject<string>),
            typeof(UserEntryWithSubText),
            defaultBindingMode: BindingMode.TwoWay
        );
        public Style EntryStyle
        {
			get => TextEntry.Style;
            set
            {
				TextEntry.Style = value;
				TitleEntry.Style = value;
                // One style is applied to both the entry and the title, and the border takes its
                // colour from the style's own TextColor setter. If the style has no such setter,
                // the border keeps its current colour.
                object textcolor = value.Setters.FirstOrDefault(s => s.Property.PropertyName == "TextColor")?.Value;

                if (textcolor != null)
					BoxBorder.Color = (Color) textcolor;
            }
        }

        public string Placeholder
        {
            get => TextEntry.Placeholder;
            set => TextEntry.Placeholder = value;
        }

        public bool IsPassword
        {
            get => TextEntry.IsPassword;
            set => TextEntry.IsPassword = value;
        }

        public int MaxLength
        {
            get => TextEntry.MaxLength;
            set => TextEntry.MaxLength = value;
        }

		public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public UserEntryWithSubText NextFocus
        {
            // Returns the control that owns the stored next entry, or null when none is set or
            // that entry is not inside a UserEntryWithSubText. Setting null clears the link.
            get => FindOwner(TextEntry?.NextFocus);
            set => TextEntry.NextFocus = value?.TextEntry;
        }

		public ImageSource ImageSource
        {
            get => (ImageSource) GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string EntryTitle
        {
            get => (string) GetValue(EntryTitleProperty);
            set => SetValue(EntryTitleProperty, value);
        }

        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }

        public bool ImageVisibility
        {
            get => (bool)GetValue(ImageVisibilityProperty);
            set => SetValue(ImageVisibilityProperty, value);
        }

		public DelegateCommand UserEntryTapped
		{
			// Each read builds a new command. Focusing is posted to the main thread, so the
			// command can be run from any thread.
			get => new DelegateCommand(
				() =>
				{
					Device.BeginInvokeOnMainThread(
						() =>
						{
							TextEntry.Focus();
						});
				});
		}

		public Core.FE.XAM.Validations.ValidatableObject<string> ValidatableObject
        {
            get => (Core.FE.XAM.Validations.ValidatableObject<string>)GetValue(ValidatableObjectProperty);
            set => SetValue(ValidatableObjectProperty, value);
        }

        public DelegateCommand SubmitCommand
        {
            get => (DelegateCommand)GetValue(SubmitCommandProperty);
            set => SetValue(SubmitCommandProperty, value);
        }

        public DelegateCommand ImageCommand
        {
            get => (DelegateCommand)GetValue(ImageCommandProperty);
            set => SetValue(ImageCommandProperty, value);
        }
		public DelegateCommand ValidationCommand
        {
			get => (DelegateCommand)GetValue(ValidationCommandProperty);
            set => SetValue(ValidationCommandProperty, value);
        }

        public UserEntryWithSubText()
        {
            InitializeComponent();

            // Only LayoutContent gets this context. The control's own BindingContext stays
            // inherited from its parent, so a page can still bind these properties to its view
            // model.
            LayoutContent.BindingContext = this;
        }

        private static UserEntryWithSubText FindOwner(Element element)
        {
            // Climbs Parent links until it reaches a UserEntryWithSubText or runs out of parents,
            // in which case the result is null.
            while (element != null && !(element is UserEntryWithSubText))
                element = element.Parent;
            return (UserEntryWithSubText) element;
        }

        private static void OnImageSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
			UserEntryWithSubText instance = (UserEntryWithSubText)bindable;
            if (instance is null) return;
			// For example, assigning a file image sets ImageVisibility to true, and assigning null
			// afterwards sets it back to false.
			instance.ImageVisibility = instance.ImageSource != null;
		}
    }
}
