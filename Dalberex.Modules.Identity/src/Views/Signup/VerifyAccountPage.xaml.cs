/*
 * Limits the date-of-birth picker to a window of past dates the first time the page appears, and
 * leaves later appearances untouched.
 */
using System;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common;
using Dalberex.Common.Controls;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    public sealed partial class VerifyAccountPage : ReactiveContentPage<VerifyAccountPageViewModel>
    {
        /// <summary>
        /// Set only after both picker limits are assigned, so an attempt that throws is tried again
        /// on the next appearance.
        /// </summary>
        private bool _isLoaded;

        public VerifyAccountPage() => InitializeComponent();

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_isLoaded)
                return;

            try
            {
                DateOfBirthPicker.MinimumDate = DateTime.Now.AddYears(-143);
                // The latest date that can be picked is eighteen years before the current moment.
                DateOfBirthPicker.MaximumDate = DateTime.Now.AddYears(-18);

                _isLoaded = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
