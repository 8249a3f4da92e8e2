/*
 * Holds the bindable state of a XAML view: an image, a placeholder, a visibility flag, an index, a
 * selection index and a tap command. Replacing LeftImage recomputes ImageVisibility. The
 * constructor builds InnerTapCommand, which raises TappedChanged and then passes control to the
 * bound TapCommand. Index, SelectedIndex and LeftImagePlaceholder have no change handlers here, so
 * they only carry values for bindings and readers.
 */
#nullable enable
using System;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public sealed partial class ImageBox : ContentView
    {
        /// <summary>
        /// The internal setter lets code in this assembly assign the position, while other code can
        /// only read it.
        /// </summary>
        public int Index { get; internal set; }
        public static readonly BindableProperty LeftImagePlaceholderProperty =
            BindableProperty.Create(nameof(LeftImagePlaceholder), typeof(ImageSource), typeof(ImageBox));

        /// <summary>
        /// Only stored here, and changing it runs no code in this class.
        /// </summary>
        public ImageSource? LeftImagePlaceholder
        {
            get => (ImageSource)GetValue(LeftImagePlaceholderProperty);
            set => SetValue(LeftImagePlaceholderProperty, value);
        }

        public static readonly BindableProperty LeftImageProperty =
            BindableProperty.Create(nameof(LeftImage), typeof(Image), typeof(ImageBox),
                propertyChanged: OnLeftImageChanged);
        
        public Image? LeftImage
        {
            get => (Image)GetValue(LeftImageProperty);
            set => SetValue(LeftImageProperty, value);
        }

        public static readonly BindableProperty ImageVisibilityProperty =
            BindableProperty.Create(nameof(ImageVisibility), typeof(bool), typeof(ImageBox), true);
        
        /// <summary>
        /// The default of true matches what OnLeftImageChanged computes for a null LeftImage, so
        /// the flag is consistent before any image is set.
        /// </summary>
        public bool ImageVisibility
        {
            get => (bool)GetValue(ImageVisibilityProperty);
            set => SetValue(ImageVisibilityProperty, value);
        }
        

        
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ImageBox), -1, BindingMode.TwoWay);
        
        /// <summary>
        /// Defaults to -1 and binds two-way, but with no callback, so a change does not alter
        /// anything inside this control.
        /// </summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand),
                typeof(ICommand),
                typeof(ImageBox),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);
        /// <summary>
        /// Read only when InnerTapCommand runs, so a command bound later is used on the next tap.
        /// </summary>
        public ICommand? TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Bindable, but only this class can assign the command, through the private setter.
        /// </summary>
        private static readonly BindablePropertyKey _innerTapCommandProperty =
            BindableProperty.CreateReadOnly(nameof (InnerTapCommand),
                typeof (ICommand),
                typeof (ImageBox),
                null);
        
        public ICommand? InnerTapCommand
        {
            get => (ICommand)GetValue(_innerTapCommandProperty.BindableProperty);
            private set => SetValue(_innerTapCommandProperty, value);
        }
        /// <summary>
        /// The XAML is loaded at runtime, because compilation is skipped.
        /// </summary>
        public ImageBox()
        {
            InitializeComponent();
            
            // Tap subscribers run before the bound TapCommand. The event argument is always true.
            InnerTapCommand = new Xamarin.Forms.Command(() =>
            {
                TappedChanged?.Invoke(this, true);
                TapCommand.TryExecuteCommand();
            });
        }

        /// <summary>
        /// For example, a Url of "   " gives true, and a Url of "a.png" gives false.
        /// </summary>
        private static void OnLeftImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ImageBox control))
            {
                return;
            }

            // True when there is no LeftImage or its Url is blank. It is recomputed only when
            // LeftImage is replaced, not when the Url of the same instance changes.
            control.ImageVisibility = string.IsNullOrWhiteSpace(control.LeftImage?.Url);
        }

        /// <summary>
        /// Raised only from InnerTapCommand, with this ImageBox as the sender.
        /// </summary>
        public event EventHandler<bool> TappedChanged; 
    }
    
    
}
