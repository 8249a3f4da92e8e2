/*
 * View model for the confirmation page after an auto-care submission. On navigation it joins the
 * "Make", "Model" and "Year" parameters into one display line. Its command navigates to the
 * car-owner home page with an absolute path, which in Prism resets the navigation stack.
 */
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class AutoCareSubmissionSuccessfulPageViewModel : PageViewModel
    {
        #region -- Public Properties --

        private string _makeModelYear;

        public string MakeModelYear
        {
            get => _makeModelYear;
            set => SetProperty(ref _makeModelYear, value);
        }
        #endregion

        #region -- Commands --

        public DelegateCommand SubmitAutoCareInspectionCommand => new DelegateCommand(() =>
            NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome"));

        #endregion

        #region -- Constuctors --

        public AutoCareSubmissionSuccessfulPageViewModel(INavigationService navigationService, 
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
 
        }

        #endregion

        #region -- Overrides --

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // A missing key becomes an empty string, and the single-space separators stay. For
            // example, only Model "X" gives " X ".
            string make = parameters.TryGetValue("Make", out string m) ? m : string.Empty;
            string model = parameters.TryGetValue("Model", out string mo) ? mo : string.Empty;
            string year = parameters.TryGetValue("Year", out string y) ? y : string.Empty;

            MakeModelYear = make + " " + model + " " + year;

            return Task.CompletedTask;
        }

        #endregion
    }
}
