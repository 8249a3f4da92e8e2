/*
 * Lets the user capture, replace or delete one of two square exterior car photos on the
 * add-vehicle images page, with the slot chosen by the character 'A' or 'B' passed in at
 * construction. DoHandle builds an ImagePreview for that slot and gives it retake and delete
 * callbacks. These callbacks update the view model's image, stream and path properties, and the
 * uploaded image code at index 0 for A or index 1 for B of ExteriorImagesCodes.
 * EnsureExteriorImagesCodesCapacity runs before each such write. An empty slot opens the picker at
 * once, while a filled one navigates to the preview page carrying the callbacks. Afterwards the
 * combined exterior path is taken from A, or from B when A is blank.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using ImageCropper.Forms.Abstractions;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CaptureCarExteriorCommandHandler : BaseCommandHandler<AddVehicleImagesPageViewModel>
 {
        private const AspectRatio SquareAspectRatio = AspectRatio.Square;

        /// <summary>
        /// Slot selector; DoHandle builds a preview only for 'A' or 'B'.
        /// </summary>
        private readonly char _imageIndex;

        public CaptureCarExteriorCommandHandler(AddVehicleImagesPageViewModel context, char index) : base(
            VehicleModule.ModuleName, nameof(CaptureCarExteriorCommandHandler), context)
        {
            _imageIndex = index;
        }

        /// <summary>
        /// Shapes the code list so that indices 0 and 1 can be assigned. For example, an empty list
        /// with capacity 0 gets capacity 2; its count of 0 then differs from 2, so two nulls are
        /// added. A list whose count already equals its capacity is returned unchanged.
        /// </summary>
        private void EnsureExteriorImagesCodesCapacity()
        {
            var codes = Context.AddVehicle.Images.ExteriorImagesCodes;

            if (codes.Capacity < 2)
            {
                codes.Capacity = 2;
            }

            if (codes.Count == codes.Capacity)
            {
                return;
            }

            if (codes.Count < 2)
            {
                while (codes.Count < 2)
                {
                    codes.Add(null);
                }

                return;
            }

            // Count is at least 2 here. Entries from the last down to index 2 are removed, so a
            // count of 4 removes index 3 and then index 2.
            for (var index = codes.Count - 1; index >= 2; index--)
            {
                codes.Remove(codes[index]);
            }
        }

        protected override async Task DoHandle()
        {
            GC.Collect();
            ImagePreview imagePreview = null;

            if (_imageIndex == 'A')
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.CarExteriorImageA,
                    Stream = Context.CarExteriorStreamA,
                    EnableEdit = true
                };
                // The A callbacks reach the preview through this local.
                var imageAPreview = imagePreview;

                imagePreview.RetakeAction = async () =>
                {
                    // Opens the picker with square cropping. When it returns null, the slot is
                    // left as it was and the callback returns null.
                    var mediaFile = await Context.MediaHelper.MediaPickerCroppedAsync(
                        new CropImageOptions { AspectRatio = SquareAspectRatio }, true);

                    if (mediaFile is null)
                    {
                        return null;
                    }

                    Context.CarExteriorStreamA = mediaFile;
                    Context.ExteriorImageAPath.Value = Context.CarExteriorStreamA.Path;
                    // The image source reopens a stream from the current CarExteriorStreamA each
                    // time it is read.
                    Context.CarExteriorImageA = ImageSource.FromStream(() => Context.CarExteriorStreamA.GetStream());
                    imageAPreview.Image = Context.CarExteriorImageA;

                    // The new picture is already shown locally here; its code is stored only after
                    // UploadImageBlobAsync returns.
                    var uploadedImage = await Context.BlobService.UploadImageBlobAsync(mediaFile, "car_exterior_a",
                        AzureCloudStorageContainer.AdsMedia);

                    EnsureExteriorImagesCodesCapacity();
                    // Slot A's code always goes to index 0, leaving index 1 for B.
                    Context.AddVehicle.Images.ExteriorImagesCodes[0] = uploadedImage.ImageCode;

                    return Context.CarExteriorImageA;
                };

                imagePreview.DeleteAction = () =>
                {
                    var imageCode = Context.AddVehicle.Images.ExteriorImagesCodes[0];

                    if (!string.IsNullOrWhiteSpace(imageCode))
                    {
                        // The remote delete is started and not awaited, so local state is cleared
                        // at once. No delete is sent for a blank code.
                        _ = Context.MediaHelper.DeleteImageAsync(imageCode, AzureCloudStorageContainer.AdsMedia);
                    }

                    Context.CarExteriorImageA = null;
                    Context.CarExteriorStreamA = null;
                    Context.ExteriorImageAPath.Value = null;
                    // With A removed, the combined exterior path falls back to B's path, which may
                    // also be null.
                    Context.ExteriorImagePath.Value = Context.ExteriorImageBPath.Value;
                    EnsureExteriorImagesCodesCapacity();
                    // Clears the code in place rather than removing it, so B's code keeps index 1.
                    Context.AddVehicle.Images.ExteriorImagesCodes[0] = null;

                    imageAPreview.Image = null;
                };
            }

            if (_imageIndex == 'B')
            {
                const string imageMarker = "car_exterior_b";

                imagePreview = new ImagePreview
                {
                    Image = Context.CarExteriorImageB,
                    Stream = Context.CarExteriorStreamB,
                    EnableEdit = true
                };

                imagePreview.RetakeAction = async () =>
                {
                    // Same square-cropped picker as slot A; a null file leaves slot B untouched.
                    var mediaFile = await Context.MediaHelper.MediaPickerCroppedAsync(
                        new CropImageOptions { AspectRatio = SquareAspectRatio }, true);

                    if (mediaFile is null)
                    {
                        return null;
                    }

                    Context.CarExteriorStreamB = mediaFile;
                    Context.ExteriorImageBPath.Value = Context.CarExteriorStreamB.Path;
                    Context.CarExteriorImageB = ImageSource.FromStream(() => Context.CarExteriorStreamB.GetStream());
                    imagePreview.Image = Context.CarExteriorImageB;

                    var uploadedImage = await Context.BlobService.UploadImageBlobAsync(mediaFile, imageMarker,
                        AzureCloudStorageContainer.AdsMedia);

                    EnsureExteriorImagesCodesCapacity();
                    // Slot B's code always goes to index 1, leaving index 0 for A.
                    Context.AddVehicle.Images.ExteriorImagesCodes[1] = uploadedImage.ImageCode;

                    return Context.CarExteriorImageB;
                };

                imagePreview.DeleteAction = () =>
                {
                   
                    var imageCode = Context.AddVehicle.Images.ExteriorImagesCodes[1];

                    if (!string.IsNullOrWhiteSpace(imageCode))
                    {
                        // Fire-and-forget delete of the uploaded B image, skipped when no code is
                        // stored.
                        _ = Context.MediaHelper.DeleteImageAsync(imageCode, AzureCloudStorageContainer.AdsMedia);
                    }

                    Context.CarExteriorImageB = null;
                    Context.CarExteriorStreamB = null;
                    Context.ExteriorImageBPath.Value = null;
                    // With B removed, the combined path falls back to A's path.
                    Context.ExteriorImagePath.Value = Context.ExteriorImageAPath.Value;
                    EnsureExteriorImagesCodesCapacity();
                    Context.AddVehicle.Images.ExteriorImagesCodes[1] = null;
                    imagePreview.Image = null;
                };
            }

            if (imagePreview.Image is null)
            {
                // An empty slot skips the preview page and runs the retake callback directly. The
                // ?? supplies a completed null task if no callback is set.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                // The preview page receives the ImagePreview under the "ImagePreview" key, along
                // with its retake and delete callbacks.
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
            }

            // Prefers A's path and uses B's only when A's is null, empty or whitespace.
            Context.ExteriorImagePath.Value = !string.IsNullOrWhiteSpace(Context.ExteriorImageAPath.Value)
                ? Context.ExteriorImageAPath.Value
                : Context.ExteriorImageBPath.Value;
        }
    }
}
