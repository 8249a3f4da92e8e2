/*
 * Extends the Xamarin.Forms Editor with a bindable submit command, an expandable mode and a
 * HasLine flag. The constructor wires three handlers: Completed passes SubmitCommand to
 * TryExecuteCommand, one TextChanged handler re-measures the control when IsExpandable is on, and
 * another trims text that runs past MaxLength.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

using Core.FE.XAM.Extensions;
using Dalberex.Common.Utilities;

namespace Dalberex.Common.Extensions
{
    public sealed class EditorExtension : Editor
    {
        public static readonly BindableProperty SubmitCommandProperty =
            BindableProperty.Create(nameof(SubmitCommand), typeof(ICommand), typeof(EditorExtension));

        public static readonly BindableProperty IsExpandableProperty =
            BindableProperty.Create(nameof(IsExpandable), typeof(bool), typeof(EditorExtension), false);

        public static readonly BindableProperty HasLineProperty =
            BindableProperty.Create(nameof(HasLine), typeof(bool), typeof(EditorExtension), true);

        public bool IsExpandable
        {
            get => (bool)GetValue(IsExpandableProperty);
            set => SetValue(IsExpandableProperty, value);
        }

        public bool HasLine
        {
            get => (bool)GetValue(HasLineProperty);
            set => SetValue(HasLineProperty, value);
        }

        public ICommand SubmitCommand
        {
            get => (ICommand)GetValue(SubmitCommandProperty);
            set => SetValue(SubmitCommandProperty, value);
        }

        public EditorExtension()
        {
            Completed += OnCompletedEvent;
            // Invalidating the measure on each text change lets the layout grow or shrink the
            // editor to fit its text; with IsExpandable false the size is left alone.
            TextChanged += (_, _) =>
            {
                if (IsExpandable) InvalidateMeasure();
            };
            TextChanged += OnTextChangedEvent;
        }

        private void OnTextChangedEvent(object sender, TextChangedEventArgs e)
        {
            if (MaxLength > 0)
            {
                if (Text?.Length > MaxLength)
                {
                    // Only the final character is dropped, but assigning Text raises TextChanged
                    // again, so this repeats until the text fits: with MaxLength 5, pasted
                    // "abcdefg" becomes "abcdef" and then "abcde".
                    Text = Text.Remove(Text.Length - 1);
                }
            }
        }

        private void OnCompletedEvent(object sender, EventArgs e)
        {
            SubmitCommand.TryExecuteCommand();
        }
    }
}
