/*
 * Sends a help-centre message: it uploads the attached photos that have a media file, collects the
 * image codes those uploads return, reads the user role from the settings manager and posts the
 * text, codes, category and role through the vehicle service. Services are resolved from the
 * container on each run. Once the request completes, the user sees a thank-you alert and the page
 * navigates back. DoValidate reports only the message field's own validation result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Dalberex.Common;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.HelpCenter;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter;
using EnumsNET;
using FFImageLoading;
using Microsoft.AppCenter.Analytics;
using Plugin.Media.Abstractions;
using Prism.Ioc;

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands
{
    /// <summary>
    /// Sends a help-centre message from the MessageUsPageViewModel context under the "Vehicle"
    /// module name.
    /// </summary>
    public class MessageUsSendMessageCommandHandler : BaseCommandHandler<MessageUsPageViewModel>
    {
        public MessageUsSendMessageCommandHandler(MessageUsPageViewModel context)
            : base("Vehicle", nameof(MessageUsSendMessageCommandHandler), context)
        {
        }

        /// <summary>
        /// Uploads the attached photos first so their codes go in the request.
        /// </summary>
        protected override async Task DoHandle()
        {
            var imageCodes = new List<string>();
            // Entries without a MediaFile are skipped, so the code list can be shorter than
            // ImageList; uploads run one at a time, in list order.
            foreach (var item in Context.ImageList.Where(a => a.MediaFile != null))
            {
                // An exception from any upload ends the handler before the message is sent.
                imageCodes.Add((await ContainerLocator.Container.Resolve<IBlobService>().UploadImageBlobAsync(item.MediaFile, "message", AzureCloudStorageContainer.Messages)).ImageCode);
            }

            var userRole = (await ContainerLocator.Container.Resolve<IUserSettingsManager>().GetSettings()).UserRole;
            // The category code is read from shared state, and a value that is not a string
            // becomes null through the cast.
            await ContainerLocator.Container.Resolve<IVehicleService>().ContactUs(new ContactUs
            {
                AttachedImagesCodes = imageCodes,
                Body = Context.Message.Value,
                CategoryCode = Singleton<StateManager>.Instance.GetItem("CategoryCode") as string,
                UserRole = userRole.AsString(EnumFormat.Description)
            });
            // The alert and the navigation back happen only after ContactUs completes without
            // throwing.
            await PageDialogService.DisplayAlertAsync(Resources.AppResource.thankYouForReachingOut,
                Resources.AppResource.ourTeamWillReviewYourComment, Core.FE.XAM.Resources.AppResource.ok);
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Validation depends solely on the Message field's own rules, so changing those rules
        /// changes whether the command runs.
        /// </summary>
        protected override bool DoValidate()
        {
            var validationResult = Context.Message.Validate();

            return validationResult;
        }
    }
}
