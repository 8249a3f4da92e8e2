/*
 * Shows the first error message of a bound validatable object and hides itself when that object is
 * valid or absent. Assigning ValidatableObject unsubscribes from the old object's PropertyChanged
 * before the swap and subscribes to the new one after it. Each later change of the object's
 * "Value" property runs ValidationCommand and then refreshes visibility and label text from
 * IsValid and Errors.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    public sealed partial class CustomValidation : ContentView
    {
        public static readonly BindableProperty ValidationCommandProperty =
            BindableProperty.Create("ValidationCommand", typeof(ICommand), typeof(CustomValidation));
        /// <summary>
        /// The changing callback detaches the handler from the outgoing object, so a replaced
        /// object stops driving this control's state.
        /// </summary>
        public static readonly BindableProperty ValidatableObjectProperty =
            BindableProperty.Create(nameof(ValidatableObject), typeof(IBaseValidatableObject), typeof(CustomValidation), null, BindingMode.OneWay, null, OnValidatableObjectPropertyChanged, OnValidatableObjectPropertyChanging);
        public IBaseValidatableObject? ValidatableObject
        {
            get { return (IBaseValidatableObject?)GetValue(ValidatableObjectProperty); }
            set { SetValue(ValidatableObjectProperty, value); }
        }
        public ICommand? ValidationCommand
        {
            get { return (ICommand?)GetValue(ValidationCommandProperty); }
            set { SetValue(ValidationCommandProperty, value); }
        }
        public CustomValidation()
        {
            InitializeComponent();

            // No object is bound yet at construction, so this starts the control hidden with an
            // empty label.
            UpdateToMatchValidatableObject();
        }

        private static void OnValidatableObjectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not CustomValidation validation)
                return;

            // An object that does not raise PropertyChanged is displayed once here but is never
            // refreshed afterwards.
            if (newValue is INotifyPropertyChanged inpc)
                inpc.PropertyChanged += validation.ValidatableObject_PropertyChanged;

            validation.UpdateToMatchValidatableObject();
        }

        private static void OnValidatableObjectPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not CustomValidation validation)
                return;

            if (oldValue is INotifyPropertyChanged inpc)
                inpc.PropertyChanged -= validation.ValidatableObject_PropertyChanged;
        }

        private void ValidatableObject_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Ordinal match only, so changes to other properties, or a null or empty name
            // signalling "all properties", trigger nothing.
            if (string.Equals(e.PropertyName, "Value", StringComparison.Ordinal))
            {
                // The command runs before the refresh so that IsValid and Errors are read after
                // validation.
                ValidationCommand.TryExecuteCommand();
                UpdateToMatchValidatableObject();
            }
        }

        private void UpdateToMatchValidatableObject()
        {
            var validatableObject = ValidatableObject;

            if (validatableObject is null)
            {
                IsVisible = false;
                MainErrorLabel.IsVisible = false;
                MainErrorLabel.Text = null;
                return;
            }

            IsVisible = !validatableObject.IsValid;
            MainErrorLabel.IsVisible = !validatableObject.IsValid;
            // A null or empty Errors sequence leaves the label text null.
            MainErrorLabel.Text = validatableObject.Errors?.FirstOrDefault();
        }
    }
}
