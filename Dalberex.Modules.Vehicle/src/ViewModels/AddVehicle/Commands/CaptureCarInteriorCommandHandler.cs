/*
 * Lets the user capture, replace or remove one of two interior car photos, slot A or slot B,
 * chosen by the character passed at construction. The handler builds an ImagePreview whose
 * RetakeAction opens a 16:9 cropped picker, stores the picked file, path and image on the view
 * model, uploads the file and writes the returned code into InteriorImagesCodes at index 0 for A
 * or 1 for B. DeleteAction clears that same state and removes the uploaded image when a code is
 * recorded. With no image yet the picker runs at once; otherwise the preview page opens with those
 * actions. Afterwards InteriorImagePath is recomputed from the two slot paths.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using ImageCropper.Forms.Abstractions;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CaptureCarInteriorCommandHandler : BaseCommandHandler<AddVehicleImagesPageViewModel>
    {
        /// <summary>
        /// Expected to be 'A' or 'B'; it selects which pair of Context properties and which list
        /// index, 0 or 1, the handler works on.
        /// </summary>
        private readonly char _imageIndex;

        public CaptureCarInteriorCommandHandler(AddVehicleImagesPageViewModel context, char index) :
            base("Vehicle", "CaptureCarInteriorCommandHandler", context) 
            => _imageIndex = index;

        /// <summary>
        /// Makes indexes 0 and 1 of InteriorImagesCodes writable by raising Capacity to at least 2
        /// and then padding with nulls until Count equals Capacity. Example: an empty list with
        /// Capacity 0 becomes [null, null]; a list holding one code with Capacity 4 gains three
        /// nulls and keeps its code at index 0.
        /// </summary>
        private void EnsureInteriorImagesCodesCapacity()
        {
            List<string> codes = Context.AddVehicle.Images.InteriorImagesCodes;
            
            if (codes.Capacity < 2)
                codes.Capacity = 2;
            
            // Count never exceeds Capacity, so this returns only when the two are equal, which is
            // already at least 2 entries.
            if (codes.Count >= codes.Capacity)
                return;
            
            int diff = codes.Capacity - codes.Count;
            for (int i = 0; i < diff; i++)
                codes.Add(null);
        }
        protected override async Task DoHandle()
        {
            GC.Collect();
            ImagePreview imagePreview = null;
            
            // Only 'A' and 'B' build a preview; the Image check near the end relies on one of them
            // having matched.
            if (_imageIndex == 'A')
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.CarInteriorImageA,
                    Stream = Context.CarInteriorStreamA,
                    EnableEdit = true
                };

                // The slot A lambdas capture this separate local, so they keep pointing at slot
                // A's preview even if imagePreview is assigned again later in the method.
                ImagePreview imageAPreview = imagePreview;

                imagePreview.RetakeAction = async () =>
                {
                    var response = await Context.MediaHelper.MediaPickerCroppedAsync(new CropImageOptions
                    {
                        AspectRatio = AspectRatio.Ratio16X9
                    }, true);
                    
                    // A null picker result leaves slot A's file, path, image and code exactly as
                    // they were.
                    if (response is null)
                        return null;
                    
                    Context.CarInteriorStreamA = response;
                    Context.InteriorImageAPath.Value = Context.CarInteriorStreamA.Path;
                    // The factory reads CarInteriorStreamA each time the image loads, so it sees
                    // whatever stream the property holds at that moment.
                    Context.CarInteriorImageA = ImageSource.FromStream(() => Context.CarInteriorStreamA.GetStream());
                    imageAPreview.Image = Context.CarInteriorImageA;
                    
                    // The upload runs after the local image and path are already replaced; if it
                    // throws, those stay new while InteriorImagesCodes[0] keeps its old value.
                    var uploadedImage = await Context.BlobService.UploadImageBlobAsync(response, "car_anterior_a", AzureCloudStorageContainer.Vehicles);
                    EnsureInteriorImagesCodesCapacity();
                    Context.AddVehicle.Images.InteriorImagesCodes[0] = uploadedImage.ImageCode;

                    return Context.CarInteriorImageA;
                };

                imagePreview.DeleteAction = () =>
                {
                    var imageCode = Context.AddVehicle.Images.InteriorImagesCodes[0];
                    if (!string.IsNullOrWhiteSpace(imageCode))
                        Context.MediaHelper.DeleteImageAsync(imageCode, AzureCloudStorageContainer.Vehicles);
                    Context.CarInteriorImageA = null;
                    Context.CarInteriorStreamA = null;
                    Context.InteriorImageAPath.Value = null;
                    // With A removed, the combined interior path falls back to B's path, which may
                    // itself be null.
                    Context.InteriorImagePath.Value = Context.InteriorImageBPath.Value;
                    Context.AddVehicle.Images.InteriorImagesCodes[0] = null;
                    imageAPreview.Image = null;
                };
            }

            if (_imageIndex == 'B')
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.CarInteriorImageB,
                    Stream = Context.CarInteriorStreamB,
                    EnableEdit = true
                };
                
                imagePreview.RetakeAction = async () =>
                {
                    var response = await Context.MediaHelper.MediaPickerCroppedAsync(new CropImageOptions
                    {
                        AspectRatio = AspectRatio.Ratio16X9
                    }, true);
                    
                    if (response is null)
                        return null;
                    
                    Context.CarInteriorStreamB = response;
                    Context.InteriorImageBPath.Value = Context.CarInteriorStreamB.Path;
                    Context.CarInteriorImageB = ImageSource.FromStream(() => Context.CarInteriorStreamB.GetStream());
                    
                    imagePreview.Image = Context.CarInteriorImageB;
                    
                    // Only slot B shows a loading indicator around the upload. It is hidden
                    // whether or not the upload succeeds.
                    Context.ShowLoading(AppResource.uploadingImages);
                    try
                    {
                    
                        var uploadedImage = await Context.BlobService.UploadImageBlobAsync(response, "car_anterior_b", AzureCloudStorageContainer.Vehicles);
                        EnsureInteriorImagesCodesCapacity();
                        // Index 1 belongs to slot B; the capacity call just before guarantees the
                        // list has at least two entries.
                        Context.AddVehicle.Images.InteriorImagesCodes[1] = uploadedImage.ImageCode;
                    }
                    
                    finally
                    {
                        Context.HideLoading();
                    }
                    
                    return Context.CarInteriorImageB;
                };
                
                imagePreview.DeleteAction = () =>
                {
                    var imageCode = Context.AddVehicle.Images.InteriorImagesCodes[1];
                    if (!string.IsNullOrWhiteSpace(imageCode))
                        Context.MediaHelper.DeleteImageAsync(imageCode, AzureCloudStorageContainer.Vehicles);
                    
                    Context.CarInteriorImageB = null;
                    Context.CarInteriorStreamB = null;
                    Context.InteriorImageBPath.Value = null;
                    // Mirrors slot A: once B is removed, the combined path falls back to A's path.
                    Context.InteriorImagePath.Value = Context.InteriorImageAPath.Value;
                    Context.AddVehicle.Images.InteriorImagesCodes[1] = null;
                    
                    imagePreview.Image = null;
                };
            }

            // A slot with no image goes straight to the picker; one with an image opens the
            // preview page, which receives the object carrying RetakeAction and DeleteAction.
            if (imagePreview.Image is null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters {{"ImagePreview", imagePreview}});
            }

            // Runs after the picker or the preview page returns. A non-blank A path wins,
            // otherwise B's path is used; with A null and B set the result is B's path, and with
            // both null it is null.
            Context.InteriorImagePath.Value = !string.IsNullOrWhiteSpace(Context.InteriorImageAPath.Value) ? 
                Context.InteriorImageAPath.Value : 
                Context.InteriorImageBPath.Value;
        }
    }
}
