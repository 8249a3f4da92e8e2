/*
 * Extends the Xamarin.Forms Entry with a bindable submit command, a RemoveBorder flag and a
 * NextFocus chain. On each text change it trims text past a positive MaxLength and, except for
 * password entries, passes the text through ConvertToInvariantCulture. On Completed it moves focus
 * to NextFocus when one is set; otherwise it unfocuses the entry and runs SubmitCommand.
 */
using System;
using System.Windows.Input;

using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;

using Xamarin.Forms;

using Device = Xamarin.Forms.Device;

namespace Dalberex.Common.Extensions
{
    public class EntryExtension : Entry
    {
        public static readonly BindableProperty RemoveBorderProperty = BindableProperty.Create(propertyName: nameof(RemoveBorder), returnType: typeof(bool), declaringType: typeof(EntryExtension), defaultValue: false, propertyChanged: null);

        public static readonly BindableProperty SubmitCommandProperty =
            BindableProperty.Create(nameof(SubmitCommand), typeof(ICommand), typeof(EntryExtension));

        public Entry NextFocus { get; set; }

        public bool RemoveBorder
        {
            get => (bool)GetValue(RemoveBorderProperty);
            set => SetValue(RemoveBorderProperty, value);
        }

        public ICommand SubmitCommand
        {
            get => (ICommand)GetValue(SubmitCommandProperty);
            set => SetValue(SubmitCommandProperty, value);
        }

        public EntryExtension()
        {
            Completed += OnCompletedEvent;
            TextChanged += OnTextChangedEvent;
            RemoveBorder = false;
        }

        private void OnTextChangedEvent(object sender, TextChangedEventArgs e)
        {
            // LimitlessEntryExtension does its own numeric handling, so for that subclass this
            // handler neither trims nor converts the text.
            if (sender is LimitlessEntryExtension) return;

            if (MaxLength > 0)
            {
                if (Text?.Length > MaxLength)
                {
                    // One character comes off per pass, and the reassignment raises TextChanged
                    // again until the text fits; password text is never converted.
                    if (!IsPassword) Text = Text.Remove(Text.Length - 1).ConvertToInvariantCulture();
                    else Text = Text.Remove(Text.Length - 1);
                }
                else if (!IsPassword) Text = Text.ConvertToInvariantCulture();
            }
            else if (!IsPassword) Text = Text.ConvertToInvariantCulture();
        }

        private void OnCompletedEvent(object sender, EventArgs e)
        {
            if (NextFocus != null)
            {
                // Focus is queued on the main thread, and SubmitCommand is not run while a next
                // field is set.
                Device.BeginInvokeOnMainThread(() => NextFocus?.Focus());
            }
            else if (sender is EntryExtension entry)
            {
                entry?.Unfocus();
                SubmitCommand.TryExecuteCommand();
            }
        }
    }
}
