/*
 * Thrown when a cropped image is missing; the message includes the path.
 */
using System;

namespace ImageCropper.Droid
{
    public sealed class CroppedImageNotFoundException : Exception
    {
        public CroppedImageNotFoundException(string path) : base($"Cropped image not found: {path}")
        {
        }
    }
}
