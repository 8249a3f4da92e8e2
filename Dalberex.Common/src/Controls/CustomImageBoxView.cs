/*
 * A borderless, shadowless Frame that wraps an Image with a bindable ImageSource and TapCommand. A
 * tap anywhere on the frame runs TapCommand with a null parameter if it can execute.
 * CustomImageEntryView reuses the frame and its tap handling, stacking a placeholder label above
 * the same Image.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class CustomImageBoxView : Frame
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomImageBoxView),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomImageBoxView)bindable).Image.Source = (ImageSource)newValue);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(CustomImageBoxView));

        public CustomImageBoxView()
        {
            Padding = 0;
            HasShadow = false;
            // A subclass constructor runs after this one and may replace Content. The tap
            // recognizer sits on the frame itself, so it survives that replacement.
            Content = Image;
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // TapCommand is read at tap time, so rebinding it needs no rewiring.
                    if (TapCommand?.CanExecute(null) == true)
                    {
                        TapCommand.Execute(null);
                    }
                })
            });
        }

        /// <summary>
        /// The initializer runs before the constructor body, so Content = Image receives a live
        /// instance.
        /// </summary>
        protected Xamarin.Forms.Image Image { get; } = new Xamarin.Forms.Image();

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public string ImageLayout
        {
            get => Image.Aspect.ToString();
            // Only the exact string "AspectFill" selects fill; anything else, including "Fill",
            // falls back to AspectFit, so the getter can return a different string than was set.
            set => Image.Aspect = value == nameof(Aspect.AspectFill) ? Aspect.AspectFill : Aspect.AspectFit;
        }
    }

    public class CustomImageEntryView : CustomImageBoxView
    {
        private readonly Label _placeholderLabel = new Label();

        public CustomImageEntryView()
        {
            // Replaces the base Content with a vertical stack, placing the label above the shared
            // image.
            Content = new StackLayout { Children = { _placeholderLabel, Image } };
        }

        public string Placeholder
        {
            get => _placeholderLabel.Text;
            set => _placeholderLabel.Text = value;
        }

        public Style PlaceholderStyle
        {
            get => _placeholderLabel.Style;
            set => _placeholderLabel.Style = value;
        }
    }
}
