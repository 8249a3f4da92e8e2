/*
 * Builds the carousel's image entries from navigation parameters and picks the first entry to show
 * from a passed index. Each incoming image becomes a URL string. Both properties raise ReactiveUI
 * change notifications, so the bound view updates when Initialize assigns them.
 */
using System.Collections.Generic;
using System.Linq;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Prism.Navigation;
using ReactiveUI;

namespace Dalberex.ViewModels
{
    public sealed class CarouselImagePreviewPageViewModel : ReactivePageViewModel
    {
        #region Private Members

        private List<CarouselImagesModel> _carouselImages;
        private CarouselImagesModel _selectedImage;

        #endregion

        #region Public Properties

        public List<CarouselImagesModel> CarouselImages
        {
            get => _carouselImages;
            set => this.RaiseAndSetIfChanged(ref _carouselImages, value);
        }

        public CarouselImagesModel SelectedImage
        {
            get => _selectedImage;
            set => this.RaiseAndSetIfChanged(ref _selectedImage, value);
        }
        #endregion

        #region Overrides

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // When no "Images" parameter is passed, the list is set to empty rather than left
            // null, so the Count check below always has a list to read.
            if (parameters.TryGetValue("Images", out IEnumerable<Image> result))
            {
                // Only a UriImageSource yields a URL. Any other image source, or one with no Uri,
                // gives an entry whose ImageUrl is null, so the list keeps one entry per input
                // image.
                CarouselImages = result.Select(image =>
                        new CarouselImagesModel
                        {
                            ImageUrl = (ImageManager.GetImageSource(image) as Xamarin.Forms.UriImageSource)?.Uri?.ToString()
                        })
                    .ToList();
            }
            else
            {
                CarouselImages = new List<CarouselImagesModel>();
            }

            if (parameters.TryGetValue<int>("SelectedImageIndex", out int selectedImageIndex))
            {
                // An out-of-range index is ignored and SelectedImage keeps its previous value.
                // With three images, index 2 selects the last one, while 3 or -1 selects nothing.
                if (selectedImageIndex >= 0 && CarouselImages.Count > selectedImageIndex)
                {
                    SelectedImage = CarouselImages[selectedImageIndex];
                }
            }
        }
        #endregion

        #region Construction

        public CarouselImagePreviewPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager)
            : base(navigationService, cultureManager)
        {
        }
        #endregion
    }
}
