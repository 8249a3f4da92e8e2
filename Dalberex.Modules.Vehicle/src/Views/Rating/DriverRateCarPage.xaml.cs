/*
 * Shows a car rating page whose dismissal depends on a configuration flag: when rating is
 * required, back presses are consumed and background clicks report false. Right-to-left cultures
 * get a mirrored rating view.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using DryIoc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Rating
{
    public sealed partial class DriverRateCarPage : DriverRateCarPageBase
    {
        private readonly IConfigurationsManager _configurationsManager;

        /// <summary>
        /// Read on every call, so a configuration change is seen the next time back or background
        /// is pressed.
        /// </summary>
        public bool IsRatingRequired =>
            _configurationsManager.Configurations.Vehicle.RatingRequired;
        public DriverRateCarPage(ICultureManager cultureManager,
            IConfigurationsManager configurationsManager)
        {
            _configurationsManager = configurationsManager;
            InitializeComponent();
            // Runs after InitializeComponent, which creates RatingView. A 180-degree Y rotation
            // mirrors it for right-to-left text; otherwise the rotation set in XAML is kept.
            RatingView.RotationY = cultureManager.CurrentCulture.TextInfo.IsRightToLeft 
                ? 180 
                : RatingView.RotationY;
        }
        
        /// <summary>
        /// Returning true marks the press handled, so when rating is required the base handler is
        /// skipped and the page stays.
        /// </summary>
        protected override bool OnBackButtonPressed() => 
            IsRatingRequired || base.OnBackButtonPressed();

        protected override bool OnBackgroundClicked() => 
            !IsRatingRequired;
    }
}
