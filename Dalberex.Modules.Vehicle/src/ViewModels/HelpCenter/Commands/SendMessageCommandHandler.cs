/*
 * Sends a car support message from the car support page. It uploads each attached image that has
 * both a source path and a media file, collecting the returned image codes. It then builds a
 * ContactUs request from the message text, the category code held in the state manager and the
 * selected car's VehicleCode, sends it through VehicleService, shows a thank-you alert and
 * navigates back. DoValidate only lets this run when a message has been entered and passes its
 * validation.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Common.Models.HelpCenter;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Plugin.Media.Abstractions;
using ReactiveUI;

#endregion

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands
{
    public class SendMessageCommandHandler : BaseCommandHandler<HelpCenterCarSupportPageViewModel>
    {
        public SendMessageCommandHandler(HelpCenterCarSupportPageViewModel context) : base("Vehicle",
            "SendMessageCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            var lstImages = new List<string>();

            // A null or empty ImageList sends an empty code list; codes are added in the order the
            // images are uploaded.
            if (Context.ImageList?.Count > 0)
                foreach (var item in Context.ImageList.Where(a => a.ImageSourcePath != null))
                    if (item.MediaFile != null)
                    {
                        var fileCreate = await Context.BlobService.UploadImageBlobAsync(item.MediaFile, "message",
                            AzureCloudStorageContainer.Messages);
                        lstImages.Add(fileCreate.ImageCode);
                    }

            var requestModel = new ContactUs
            {
                AttachedImagesCodes = lstImages,
                Body = Context.Message.Value,
                CategoryCode = Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("CategoryCode") as string,
                HostNumber = Context.CarList[Context.SelectedCarIndex].VehicleCode,
                UserRole = EnumsNET.Enums.AsString((UserRole)Context.userRole.GetValueOrDefault((int)UserRole.Driver),
                    EnumsNET.EnumFormat.Description)
            };

            var response = await Context.VehicleService.ContactUs(requestModel);
            await Context.PageDialogService.DisplayAlertAsync(Resources.AppResource.thankYouForReachingOut,
                Resources.AppResource.ourTeamWillReviewYourComment, AppResource.ok);
            await NavigationService.GoBackAsync();

            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            // A null message fails without calling Validate; executing MessageValidationCommand
            // lets the page show its required-field error instead.
            if (Context.Message.Value != null)
                return Context.Message.Validate();
            Context.MessageValidationCommand.Execute();
            return false;
        }
    }
}
