/*
 * Lets the car owner take, replace or delete a profile picture, keeping the page, the owner
 * profile on the server and the saved user settings in step. An ImagePreview is built from the
 * page's current picture, and two callbacks are attached to it. The retake callback takes a camera
 * photo, uploads it to blob storage and saves the new image code on the profile. The delete
 * callback saves the profile with a null image code. Both callbacks first fetch the current owner
 * profile and copy its phone number, names, links and national ID fields into the update request.
 * With no current picture the retake callback runs at once; otherwise the preview page opens and
 * can call either callback later.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.Services.Identity;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Prism.Services;
using Xamarin.Forms;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Models;
using System;

namespace Dalberex.Modules.Identity.ViewModels.Profile.Commands
{
    internal sealed class CaptureOwnerProfilePictureCommandHandler : BaseCommandHandler<CarOwnerProfilePageViewModel>
    {
        public CaptureOwnerProfilePictureCommandHandler(CarOwnerProfilePageViewModel context) : base("Identity",
            nameof(CaptureOwnerProfilePictureCommandHandler), context)
        {
        }

        #region Methods

        protected override async Task DoHandle()
        {

            Context.ShowLoading();

            var imagePreview = new ImagePreview()
            {
                Image = Context.OwnerImage,
                Stream = Context.ProfilePictureStream,
                EnableEdit = true,
            };
            
            // Overrides the Image set above: when ImageDefault is true, Image is null, so the
            // check near the end skips the preview and opens the camera.
            imagePreview.Image = Context.ImageDefault ? null : Context.OwnerImage;

            // Read once and captured by both callbacks, which take its UserId and change its
            // ImageUrl before saving it back.
            var userSettings = await Context.UserSettingsManager.GetSettings();

            // Returns the image the preview should show next: the uploaded blob image on success,
            // or the "profile.png" placeholder when the camera returns no photo.
            imagePreview.RetakeAction = async () =>
            {
                Context.ShowLoading();

                var photo = await Context.CameraService.TakePhotoAsync(0, 0);

                if (photo != null)
                {
                    Context.ProfilePictureStream = photo;
                    // The stream factory reads Context.ProfilePictureStream each time the image
                    // loads, not when it is assigned, so a later change to that property changes
                    // what is read.
                    Context.ProfilePictureImage = ImageSource.FromStream(() =>
                    {
                        return Context.ProfilePictureStream.GetStream();
                    });

                    // The upload result supplies both the ImageCode stored on the profile and the
                    // Url written into user settings.
                    var uploadImageResult = await Context.BlobService.UploadImageBlobAsync(
                        Context.ProfilePictureStream, "profile", AzureCloudStorageContainer.ProfileContainerName);

                    var ownerProfile = await Context.IdentityService.GetOwnerProfile(userSettings.UserId);

                    Context.OwnerImage = ImageSource.FromUri(Context.BlobService.GetBlobImageUri(uploadImageResult.ImageCode));

                    var profile = new OwnerRequest
                    {
                        ImageCode = uploadImageResult.ImageCode,
                        PhoneNumber = ownerProfile.Data.PhoneNumber,
                        FirstName = ownerProfile.Data.FirstName,
                        LastName = ownerProfile.Data.LastName,
                        GoogleLink = ownerProfile.Data.GoogleLink,
                        FacebookLink = ownerProfile.Data.FacebookLink,
                    };

                    // NationalId is sent only when the fetched profile has one; on this path
                    // ExpiryDate and SelfieImage are sent as null.
                    if (ownerProfile.Data.NationalId != null)
                    {
                        var nationalId = new NationalId
                        {
                            FrontImage = ownerProfile.Data.NationalId?.FrontImage?.ImageCode,
                            BackImage = ownerProfile.Data.NationalId?.BackImage?.ImageCode,
                            ExpiryDate = null,
                            NationalNumber = ownerProfile.Data.NationalId?.NationalNumber,
                            SelfieImage = null,
                        };

                        profile.NationalId = nationalId;
                    }

                    // A failed update is passed to ExceptionsHandler and the callback carries on,
                    // so ImageDefault, the settings ImageUrl and the returned image still reflect
                    // the upload.
                    try
                    {
                        await Context.IdentityService.UpdateOwnerProfile(profile);
                    }
                    catch (Exception e)
                    {                     
                        ExceptionsHandler.Handle(e, Context.NavigationService, Context.PageDialogService);
                    }

                    Context.ImageDefault = false;

                    userSettings.ImageUrl = uploadImageResult.Url;

                    await Context.UserSettingsManager.UpdateProfile(userSettings);

                    // On this success path the action hides the loading it showed itself.
                    Context.HideLoading();

                    return Context.OwnerImage;
                }

                // Reached when the camera returns no photo; the string converts implicitly to a
                // file ImageSource.
                Context.OwnerImage = "profile.png";

                Context.HideLoading();

                return Context.OwnerImage;
            };

            // Local picture state is cleared before the server calls, so a failure caught below
            // still leaves the preview and page without a picture.
            imagePreview.DeleteAction = async () =>
            {
                try
                {
                imagePreview.Image = null;

                imagePreview.Stream = null;

                Context.ProfilePictureStream = null;

                Context.ProfilePictureImage = null;

                var ownerProfile = await Context.IdentityService.GetOwnerProfile(userSettings.UserId);

                Context.OwnerImage = null;

                var profile = new OwnerRequest
                {
                    ImageCode = null,
                    PhoneNumber = ownerProfile.Data.PhoneNumber,
                    FirstName = ownerProfile.Data.FirstName,
                    LastName = ownerProfile.Data.LastName,
                    GoogleLink = ownerProfile.Data.GoogleLink,
                    FacebookLink = ownerProfile.Data.FacebookLink,
                };

                // Unlike the retake path, this keeps the existing selfie image code.
                if (ownerProfile.Data.NationalId != null)
                {
                    var nationalId = new NationalId
                    {
                        FrontImage = ownerProfile.Data.NationalId?.FrontImage?.ImageCode,
                        BackImage = ownerProfile.Data.NationalId?.BackImage?.ImageCode,
                        ExpiryDate = null,
                        NationalNumber = ownerProfile.Data.NationalId?.NationalNumber,
                        SelfieImage = ownerProfile.Data.NationalId?.SelfieImage?.ImageCode,
                    };

                    profile.NationalId = nationalId;
                }

                await Context.IdentityService.UpdateOwnerProfile(profile);

                // After deletion the page shows the "profile.png" placeholder with ImageDefault
                // false, and the settings ImageUrl is cleared.
                Context.ImageDefault = false;

                Context.OwnerImage = "profile.png";

                userSettings.ImageUrl = null;

                await Context.UserSettingsManager.UpdateProfile(userSettings);
                }
                catch (Exception e)
                {
                    ExceptionsHandler.Handle(e, Context.NavigationService, Context.PageDialogService);
                }
            };

            // Image is null both when there is no picture and when ImageDefault is true; either
            // way there is nothing to preview, so the camera opens directly.
            if (imagePreview.Image == null)
            {
                await imagePreview.RetakeAction?.Invoke();
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new Prism.Navigation.NavigationParameters
                    {
                        {"ImagePreview", imagePreview}
                    });
            }

            // Pairs with the ShowLoading at the start and runs after either branch has finished.
            Context.HideLoading();
        }

        #endregion
    }
}
