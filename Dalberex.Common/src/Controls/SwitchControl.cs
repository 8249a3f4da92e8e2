/*
 * Shows one of two images as an on/off switch and flips it when tapped. The IsActive, EnableImage
 * and DisableImage properties all feed one rule: Source is EnableImage while IsActive is true and
 * DisableImage otherwise. Any change to one of them recomputes that rule in a static callback. A
 * tap inverts IsActive, which swaps the image through that callback, and then passes the new state
 * to the OnSwitchChange command.
 */
using System;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public sealed class SwitchControl : Xamarin.Forms.Image
    {
        #region Properties

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
        public ImageSource EnableImage
        {
            get { return (ImageSource)GetValue(EnableImageProperty); }
            set { SetValue(EnableImageProperty, value); }
        }
        public ImageSource DisableImage
        {
            get { return (ImageSource)GetValue(DisableImageProperty); }
            set { SetValue(DisableImageProperty, value); }
        }
        public ICommand OnSwitchChange
        {
            get { return (ICommand)GetValue(OnSwitchChangeProperty); }
            set { SetValue(OnSwitchChangeProperty, value); }
        }

        #endregion


        #region Members

        /// <summary>
        /// Binds two-way by default, so the state flipped by a tap is written back to a bound
        /// source property. The default of false means DisableImage shows until IsActive is set.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
            "IsActive",
            typeof(bool),
            typeof(SwitchControl),
            false,
            BindingMode.TwoWay,
            propertyChanged: OnIsActivePropertyChanged);

        /// <summary>
        /// Both image properties share one callback that reads all three values, so the order in
        /// which they are assigned does not matter. Setting only EnableImage while inactive leaves
        /// Source at DisableImage, which is null until assigned.
        /// </summary>
        public static readonly BindableProperty EnableImageProperty = BindableProperty.Create(
            "EnableImage",
            typeof(ImageSource),
            typeof(SwitchControl),
            null,
            BindingMode.OneWay,
            propertyChanged: OnImagePropertiesChanged);

        public static readonly BindableProperty DisableImageProperty = BindableProperty.Create(
            "DisableImage",
            typeof(ImageSource),
            typeof(SwitchControl),
            null,
            BindingMode.OneWay,
            propertyChanged: OnImagePropertiesChanged);

        /// <summary>
        /// Has no change callback because it is read only when a tap happens.
        /// </summary>
        public static readonly BindableProperty OnSwitchChangeProperty = BindableProperty.Create(
             "OnSwitchChange",
             typeof(ICommand),
             typeof(SwitchControl),
             null,
             BindingMode.OneWay);

        public SwitchControl()
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += OnSwitchControl_Tapped;
            GestureRecognizers.Add(tapGesture);
        }

        #endregion

        #region Events

        private static void OnImagePropertiesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is SwitchControl control))
            {
                return;
            }

            var chosenImage = control.IsActive ? control.EnableImage : control.DisableImage;
            control.Source = chosenImage;
        }

        private static void OnIsActivePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is SwitchControl control))
            {
                return;
            }

            var chosenImage = control.IsActive ? control.EnableImage : control.DisableImage;
            control.Source = chosenImage;
        }

        private static void OnSwitchControl_Tapped(object sender, EventArgs e)
        {
            if (!(sender is SwitchControl control))
            {
                return;
            }

            // Toggle control
            control.IsActive = !control.IsActive;

            // Trigger command
            control.OnSwitchChange.TryExecuteCommand(control.IsActive);
        }

        #endregion
    }
}
