/*
 * Carries one crop outcome for a request id: an Error, a cancellation, or a cropped file. The
 * constructors require a non-null error, and they require a file whenever the result is not
 * canceled.
 */
using System;
using ImageCropper.Forms.Abstractions;

namespace ImageCropper.Droid
{
	[Android.Runtime.Preserve(AllMembers = true)]
	internal sealed class ImageCroppedEventArgs : EventArgs
	{
		public int RequestId { get; }

		public bool IsCanceled { get; }

		public Exception Error { get; }

		public CroppedImageFile CroppedImageFileFile { get; }

		public ImageCroppedEventArgs(int id, Exception error)
		{
			RequestId = id;
			Error = error ?? throw new ArgumentNullException(nameof(error));
		}

		public ImageCroppedEventArgs(int id, bool isCanceled, CroppedImageFile croppedImageFileFile = null)
		{
			RequestId = id;
			IsCanceled = isCanceled;
			if (!IsCanceled && croppedImageFileFile == null)
			{
				throw new ArgumentNullException(nameof(croppedImageFileFile));
			}
			CroppedImageFileFile = croppedImageFileFile;
		}
	}
}
