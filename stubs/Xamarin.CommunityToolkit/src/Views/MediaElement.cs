// Stand-in for Xamarin.CommunityToolkit 1.x: MediaElement; playback is tracked as a state, nothing is played.
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Only three states exist here; the toolkit's enum also has Opening, Buffering and Paused.
    /// </summary>
    public enum MediaElementState
    {
        Closed,
        Playing,
        Stopped
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), propertyChanged: OnSourceChanged);

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        private static readonly BindablePropertyKey CurrentStatePropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        public static readonly BindableProperty CurrentStateProperty = CurrentStatePropertyKey.BindableProperty;

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public MediaElementState CurrentState => (MediaElementState)GetValue(CurrentStateProperty);

        /// <summary>
        /// Play and Stop only set CurrentState; there is no Pause, which the toolkit's MediaElement
        /// has.
        /// </summary>
        public void Play()
        {
            if (Source != null)
            {
                SetValue(CurrentStatePropertyKey, MediaElementState.Playing);
            }
        }

        public void Stop()
        {
            if (Source != null)
            {
                SetValue(CurrentStatePropertyKey, MediaElementState.Stopped);
            }
        }

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (MediaElement)bindable;
            var state = newValue == null
                ? MediaElementState.Closed
                : element.AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
            element.SetValue(CurrentStatePropertyKey, state);
        }
    }
}
