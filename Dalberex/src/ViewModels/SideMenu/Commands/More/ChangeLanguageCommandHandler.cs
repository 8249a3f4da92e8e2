/*
 * Lets the user choose a different app language from an action sheet. The sheet lists every
 * supported culture except the current one, each labeled with its native name, and ends with a
 * cancel button. Picking a culture updates the culture manager and app culture, clears cached
 * lookups, and restarts at the login page.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Utilities;
using Dalberex.Resources;
using Prism.Mvvm;
using Prism.Services;

namespace Dalberex.ViewModels.SideMenu.Commands.More
{
    internal sealed class ChangeLanguageCommandHandler : BaseCommandHandler<MorePageViewModel>
    {
        public ChangeLanguageCommandHandler(MorePageViewModel context) : base(DalberexModule.ModuleName, "ChangeLanguageCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            // This query is deferred and runs once, when ToArray builds the buttons, so the
            // current culture is read just before the sheet opens.
            var availableCultures = Context.CultureManager.SupportedCultures
                .Where(culture => !culture.Equals(Context.CultureManager.CurrentCulture));
                
            await Context.PageDialogService.DisplayActionSheetAsync(AppResource.changeLanguage,
                availableCultures
                    .Select(culture => ActionSheetButton.CreateButton(culture.NativeName, async (CultureInfo newCulture) =>
                    {
                        Context.CultureManager.CurrentCulture = newCulture;
                        Context.AppCulture.SetAppCulture(newCulture, true);
                        Context.Lookups.ClearLookups();
                        // The leading slash makes Prism navigate absolutely, replacing the
                        // navigation stack instead of pushing onto it.
                        await Context.NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
                    }, culture))
                    .Concat(new []{ActionSheetButton.CreateCancelButton(AppResource.cancel)})
                    .ToArray());
        }
    }
}
