/*
 * A Xamarin.Forms view built from compiled XAML that exposes a text value and three Prism
 * DelegateCommand slots as bindable properties. A host page or view model can bind them to supply
 * content and actions. Each CLR property only wraps GetValue/SetValue on its static
 * BindableProperty, so bindings and direct assignment read and write the same stored value.
 */
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PopupDesign : ContentView
    {
        public PopupDesign()
        {
            // Loads the compiled XAML tree, so elements declared there exist only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a null default, so Text reads null until something is assigned or bound.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(PopupDesign), default(string));

        /// <summary>
        /// Typed as DelegateCommand rather than ICommand, so only DelegateCommand instances or
        /// subclasses fit this property.
        /// </summary>
        public static readonly BindableProperty DrarinoCommandProperty =
            BindableProperty.Create(nameof(DrarinoCommand), typeof(DelegateCommand), typeof(PopupDesign), default(DelegateCommand));

        public static readonly BindableProperty CarOwnerCommandProperty =
            BindableProperty.Create(nameof(CarOwnerCommand), typeof(DelegateCommand), typeof(PopupDesign), default(DelegateCommand));

        public static readonly BindableProperty GoToLandingCommandProperty =
            BindableProperty.Create(nameof(GoToLandingCommand), typeof(DelegateCommand), typeof(PopupDesign), default(DelegateCommand));

        /// <summary>
        /// Adds no logic beyond the property store, so a binding that bypasses this wrapper sees
        /// identical behaviour.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public DelegateCommand DrarinoCommand
        {
            get
            {
                // The cast yields null until a command has been assigned or bound.
                return (DelegateCommand)GetValue(DrarinoCommandProperty);
            }
            set
            {
                SetValue(DrarinoCommandProperty, value);
            }
        }

        public DelegateCommand CarOwnerCommand
        {
            get
            {
                return (DelegateCommand)GetValue(CarOwnerCommandProperty);
            }
            set
            {
                SetValue(CarOwnerCommandProperty, value);
            }
        }

        public DelegateCommand GoToLandingCommand
        {
            get
            {
                return (DelegateCommand)GetValue(GoToLandingCommandProperty);
            }
            set
            {
                SetValue(GoToLandingCommandProperty, value);
            }
        }
    }
}
