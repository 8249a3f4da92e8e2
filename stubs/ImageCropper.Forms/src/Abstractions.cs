// Stand-in for ImageCropper.Forms.Abstractions (the shared half of ImageCropper): the cropper's contract.
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ImageCropper.Forms.Abstractions
{
    public enum AspectRatio
    {
        OneToOne = 0,
        Original = 1,
        ThreeToTwo = 2,
        FiveToThree = 3,
        FourToThree = 4,
        FiveToFour = 5,
        SevenToFive = 6,
        Hd169 = 7,
        Square = 8,
        Custom = 9,
        ASPECT_RATIO_1_1 = Square,
        Ratio16X9 = Hd169
    }

    public class CropImageOptions
    {
        public AspectRatio? AspectRatio { get; set; }

        public SizeF? CustomAspectRatio { get; set; }
    }

    public class CroppedImageFile
    {
        private readonly Func<Stream> _streamGetter;

        public CroppedImageFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _streamGetter();
    }

    public interface IImageCropper
    {
        Task<bool> Initialize();

        Task<CroppedImageFile> CropPhotoAsync(string imagePath, CropImageOptions options = null, CancellationToken token = default);
    }
}
