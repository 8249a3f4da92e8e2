/*
 * Rating page that mirrors its control for right-to-left cultures and blocks back navigation while
 * configuration requires a rating.
 */
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Rating
{
    public sealed partial class RatingPage : RatingPageBase
    {
        private readonly IConfigurationsManager _configurationsManager;
        public bool IsRatingRequired => _configurationsManager.Configurations.Vehicle.RatingRequired;

        public RatingPage(ICultureManager cultureManager, IConfigurationsManager configurationsManager)
        {
            _configurationsManager = configurationsManager;
            InitializeComponent();
            
            // A 180-degree rotation around the Y axis mirrors the control for right-to-left text.
            if (cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                Rating.RotationY = 180;
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, which cancels navigation; the base call
            // runs only when a rating is optional.
            return IsRatingRequired || base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return !IsRatingRequired;
        }
    }
}
