/*
 * A popup that asks the user to choose the camera, the gallery or nothing, and returns the choice
 * as an awaitable result. Show creates a completion source, pushes the page and waits; each close
 * path completes the source with its choice and then clears it.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class MediaPickerDialog : PopupPage
    {
        /// <summary>
        /// Holds the pending result. It is set to null once completed, so a later close path skips
        /// SetResult instead of completing it twice.
        /// </summary>
        private TaskCompletionSource<MediaType?> _tcs;
        
        public MediaPickerDialog()
        {
            InitializeComponent();
        }
        
        public async Task<MediaType?> Show()
        {
            _tcs = new TaskCompletionSource<MediaType?>();
            await Navigation.PushPopupAsync(this);
            var result = await _tcs.Task;
            return result;
        }

        private async void CloseButtonTapped(object sender, EventArgs e)
        {
            // The popup is removed before completing, so Show's caller resumes only after the page
            // is gone.
            await Navigation.PopPopupAsync();
            _tcs?.SetResult(null);
            _tcs = null;
        }

        private async void CameraButtonTapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
            _tcs?.SetResult(MediaType.Camera);
            _tcs = null;
        }

        private async void GalleryButtonTapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
            _tcs?.SetResult(MediaType.Gallery);
            _tcs = null;
        }

        protected override bool OnBackgroundClicked()
        {
            // Unlike the buttons, this completes the result without popping; dismissal is left to
            // the base implementation.
            _tcs?.SetResult(null);
            _tcs = null;
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            _tcs?.SetResult(null);
            _tcs = null;
            return base.OnBackButtonPressed();
        }
    }
}
