/*
 * Sends a trip support message from the trip support page. DoHandle uploads attached images and
 * chooses a category from the selected tab or complaint type. It builds a body that, for a car
 * owner's complaint type 0 on tab 2, carries the fine amount and date. It then addresses the
 * request to the selected trip's TripCode, sends it, shows a thank-you alert and navigates back.
 * DoValidate decides which of message, fine amount, trip date range and images must be valid,
 * based on the role and complaint type.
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
    public class TripSendMessageCommandHandler : BaseCommandHandler<HelpCenterTripSupportPageViewModel>
    {
        public TripSendMessageCommandHandler(HelpCenterTripSupportPageViewModel context) : base("Vehicle",
            "TripSendMessageCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            var lstImages = new List<string>();
            var categoryCode = string.Empty;

            if (Context.ImageList?.Count > 0)
                foreach (var item in Context.ImageList.Where(a => a.ImageSourcePath != null))
                    if (item.MediaFile != null)
                    {
                        var fileCreate = await Context.BlobService.UploadImageBlobAsync(item.MediaFile, "message",
                            AzureCloudStorageContainer.Messages);
                        lstImages.Add(fileCreate.ImageCode);
                    }

            // Tabs 0 and 1 take the TripsType entry at the tab index, tab 2 takes the selected
            // complaint type, and any other index leaves the category as an empty string.
            switch (Context.SelectedTripTypeIndex)
            {
                case 0:
                case 1:
                    categoryCode = Context.TripsType[Context.SelectedTripTypeIndex].Code;
                    break;
                case 2:
                    categoryCode = Context.ComplainTypes[Context.SelectedComplainTypeIndex].Code;
                    break;
            }

            var amountResult = 0;
            // TryParse leaves amountResult at 0 for null or non-numeric text, so "12a" becomes 0
            // while "150" becomes 150.
            var amount = int.TryParse(Context.FineAmount.Value, out amountResult);

            var requestModel = new ContactUs
            {
                AttachedImagesCodes = lstImages,
                Body = Context.SelectedTripTypeIndex == 2 && Context.SelectedComplainTypeIndex == 0 && Context.userRole == (int)UserRole.CarOwner
                    ? $"{Resources.AppResource.fineAmount} : {amountResult} , {Resources.AppResource.fineDate} : {new DateTimeHandler(Context.SelectedDate, DateFormat.FullSlash).Localized} , {Resources.AppResource.message} : {Context.Message.Value}"
                    : Context.Message.Value,
                CategoryCode = categoryCode,
                HostNumber = Context.userRole == (int)UserRole.CarOwner
                    ? Context.OwnerTrips[Context.SelectedTripIndex].TripCode
                    : Context.Trips[Context.SelectedTripIndex].TripCode,
                UserRole = EnumsNET.Enums.AsString((UserRole)Context.userRole.GetValueOrDefault((int)UserRole.Driver),
                    EnumsNET.EnumFormat.Description)
            };

            var response = await Context.VehicleService.ContactUs(requestModel);
            await Context.PageDialogService.DisplayAlertAsync(Resources.AppResource.thankYouForReachingOut,
                Resources.AppResource.ourTeamWillReviewYourComment,AppResource.ok);
            await NavigationService.GoBackAsync();

            Context.HideLoading();
        }

        /// <summary>
        /// The result is true only when all five checks below hold. Which checks are demanding
        /// depends on whether this is the fine path, meaning complaint type 0 filed by a car owner.
        /// </summary>
        protected override bool DoValidate()
        {
            var validateList = true;
            bool isValidMessage;
            bool isValidDate;


            var amountResult = 0;
            int.TryParse(Context.FineAmount.Value, out amountResult);

            bool isValidFineAmount;
            // On the fine path the message is not required, and the fine amount must parse above
            // 0. A null amount runs its validation command, while text that parses to 0 shows the
            // valueMustBe alert. A negative value such as "-5" fails with neither of these.
            if (Context.SelectedComplainTypeIndex == 0 && Context.userRole == (int)UserRole.CarOwner)
            {
                isValidMessage = true;
                if (Context.FineAmount.Value != null && amountResult > 0)
                    isValidFineAmount = true;
                else
                {
                    isValidFineAmount = false;
                    if (Context.FineAmount.Value == null)
                        Context.FineAmountValidationCommand.Execute();
                    else if (amountResult == 0)
                        Context.PageDialogService.DisplayAlertAsync(null,
                            Resources.AppResource.valueMustBe,AppResource.ok);
                }
            }
            else
            {
                isValidFineAmount = true;

                if (Context.Message.Value != null)
                    isValidMessage = true;
                else
                {
                    isValidMessage = false;
                    Context.MessageValidationCommand.Execute();
                }
            }

            // This stays null unless building the date command throws, which sets it to false; the
            // line after the catch turns null into true, so it records only whether the command
            // could be built.
            var isValidSubtraction = ((bool?)null);

            try
            {
                // The date range comes from the selected trip's TripFrom and TripTo, read from
                // Trips when it has entries and from OwnerTrips otherwise. A SelectedTripIndex of
                // -1 or an empty OwnerTrips throws here and lands in the catch.
                Context.ValidateDateCommand = new DateTimeValidationSubtractDayCommand<string>(Context.DateValue,
                    Resources.AppResource.date,
                    true, new DateTimeHandler(Context.Trips?.Count > 0
                        ? Context.Trips[Context.SelectedTripIndex].TripFrom
                        : Context.OwnerTrips[Context.SelectedTripIndex].TripFrom, DateFormat.FullSlash),
                    new DateTimeHandler(Context.Trips?.Count > 0
                        ? Context.Trips[Context.SelectedTripIndex].TripTo
                        : Context.OwnerTrips[Context.SelectedTripIndex].TripTo, DateFormat.FullSlash));
            }
            catch (Exception)
            {
                isValidSubtraction = false;
            }
            if (isValidSubtraction != false) isValidSubtraction = true;

            // On the fine path each image is assigned a RequiredValidationCommand in turn, each
            // replacing the previous one. The list passes when at least one image's source path
            // validates, and ImageValidation is set to show the error when none does.
            if (Context.userRole == (int)UserRole.CarOwner && Context.SelectedComplainTypeIndex == 0)
            {
                foreach (var item in Context.ImageList)
                    Context.ValidateImageCommand =
                        new RequiredValidationCommand<string>(item.ImageSourcePath, Resources.AppResource.image);
                validateList = Context.ImageList.Any(a => a.ImageSourcePath.Validate());
                Context.ImageValidation = !validateList;
            }

            // On the fine path with a buildable command, DateValue.Validate decides. Off the fine
            // path the date always counts as valid, and on the fine path a failed build makes it
            // invalid.
            if (isValidSubtraction.Value && Context.userRole == (int)UserRole.CarOwner && Context.SelectedComplainTypeIndex == 0)
                isValidDate = Context.DateValue.Validate();
            else
                isValidDate = isValidSubtraction.Value || !(Context.userRole == (int)UserRole.CarOwner && Context.SelectedComplainTypeIndex == 0);

            isValidSubtraction = isValidDate;
            // The fine amount's own validation runs only on the fine path; other cases count it as
            // valid.
            var isValidTripFineAmount = Context.userRole == (int)UserRole.CarOwner && Context.SelectedComplainTypeIndex == 0
                ? Context.FineAmount.Validate()
                : true;

            return ((isValidMessage && isValidSubtraction.Value) && isValidTripFineAmount) && validateList &&
                   isValidFineAmount;
        }
    }
}
