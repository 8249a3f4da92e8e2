/*
 * Hosts the third-party crop screen for one request. OnCreate reads the request from the saved
 * bundle or the launching intent's extras, turns the image path into a file URI, configures a
 * CropImage builder from the aspect-ratio extras and starts the crop activity with the request id
 * as its request code. OnActivityResult matches that code, locates the cropped file and raises the
 * static ImageCropped event with a success or cancel result before finishing; launch failures
 * raise an error result instead. The fields are saved in OnSaveInstanceState together with a "ran"
 * flag, so a recreated instance rebuilds its state without launching the cropper a second time.
 * While the crop is pending, a CancelRequested signal from ImageCropperImplementation finishes
 * both the child activity and this one.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Com.Theartofdev.Edmodo.Cropper;
using ImageCropper.Forms.Abstractions;
using Uri = Android.Net.Uri;

namespace ImageCropper.Droid
{
	/// <summary>
	/// Crop image activity
	/// </summary>
	[Android.Runtime.Preserve(AllMembers = true)]
	[Activity(ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenSize))]
	public sealed class CustomCropImageActivity : Activity
	{
		/// <summary>
		/// Keys shared with ImageCropperImplementation, which writes them into the launch intent;
		/// the same keys are reused for the saved-instance bundle.
		/// </summary>
		internal const string ExtraId = "id";
		internal const string ExtraImageBytes = "imageBytes";
		internal const string ExtraImagePath = "imagePath";
		internal const string ExtraAspectRatio = "aspectRatio";
		internal const string ExtraFixedAspectRatio = "fixedAspectRatio";
		internal const string ExtraWidth = "width";
		internal const string ExtraHeight = "height";

		private int _id;
		private byte[] _imageBytes;
		private string _imagePath;

		/// <summary>
		/// _aspectRatio holds an AspectRatio value cast to int; _width and _height are the ratio
		/// terms handed to the builder, and -1 when no fixed ratio was sent.
		/// </summary>
		private int _aspectRatio;
		private bool _fixedAspectRatio;
		private int _width;
		private int _height;

		/// <summary>
		/// Static, so subscribers hear results from whichever instance is running; it is raised
		/// with a null sender.
		/// </summary>
		internal static event EventHandler<ImageCroppedEventArgs> ImageCropped;

		private static void OnImageCropped(ImageCroppedEventArgs e)
		{
			ImageCropped?.Invoke(null, e);
		}

		/// <summary>
		/// Wraps the cropper's output URI in a CroppedImageFile whose stream opener reads the file
		/// only when called. The full URI string is tried as a file path first, then its Path part;
		/// if Path is blank or neither file exists, the result carries a
		/// CroppedImageNotFoundException. Work is done synchronously and a completed task is
		/// returned.
		/// </summary>
		private static System.Threading.Tasks.Task<ImageCroppedEventArgs> GetCroppedImageFileAsync(int requestCode, Uri path)
		{
			var fullPath = path.Path;
			var defaultErrorResult = System.Threading.Tasks.Task.FromResult(new ImageCroppedEventArgs(requestCode, new CroppedImageNotFoundException(fullPath)));
			if (string.IsNullOrWhiteSpace(fullPath))
			{
				return defaultErrorResult;
			}

			CroppedImageFile croppedImageFile;
			if (System.IO.File.Exists(path.ToString()))
			{
				croppedImageFile = new CroppedImageFile(path.ToString(), () => System.IO.File.OpenRead(path.ToString()));
			}
			else if (System.IO.File.Exists(path.Path))
			{
				croppedImageFile = new CroppedImageFile(path.Path , () => System.IO.File.OpenRead(path.Path));
			}
			else
			{
				return defaultErrorResult;
			}

			var result = new ImageCroppedEventArgs(requestCode, false, croppedImageFile);
			return System.Threading.Tasks.Task.FromResult(result);
		}

		/// <summary>
		/// FinishActivity closes the crop activity started with request code _id, then this
		/// activity finishes itself.
		/// </summary>
		private void CancellationRequested(object sender, EventArgs e)
		{
			// The user cancelled the task
			FinishActivity(_id);
			Finish();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			// On recreation, this flag tells OnCreate that the crop activity was already started.
			outState.PutBoolean("ran", true);
			outState.PutInt(ExtraId, _id);
			outState.PutByteArray(ExtraImageBytes, _imageBytes);
			outState.PutString(ExtraImagePath, _imagePath);
			outState.PutInt(ExtraAspectRatio, _aspectRatio);
			outState.PutBoolean(ExtraFixedAspectRatio, _fixedAspectRatio);
			outState.PutInt(ExtraWidth, _width);
			outState.PutInt(ExtraHeight, _height);
			base.OnSaveInstanceState(outState);
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);
			_id = savedInstanceState.GetInt(ExtraId);
			_imageBytes = savedInstanceState.GetByteArray(ExtraImageBytes);
			_imagePath = savedInstanceState.GetString(ExtraImagePath);
			_aspectRatio = savedInstanceState.GetInt(ExtraAspectRatio, 0);
			_fixedAspectRatio = savedInstanceState.GetBoolean(ExtraFixedAspectRatio, false);
			_width = savedInstanceState.GetInt(ExtraWidth, -1);
			_height = savedInstanceState.GetInt(ExtraHeight, -1);
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			ImageCropperImplementation.CancelRequested += CancellationRequested;
			// A saved bundle takes precedence over the intent extras, so after recreation the
			// restored values, including "ran", are used; width and height default to -1 when
			// absent.
			var state = savedInstanceState ?? Intent?.Extras;

			var ran = false;
			if (state != null)
			{
				ran = state.GetBoolean("ran", false);
				_id = state.GetInt(ExtraId);
				_imageBytes = state.GetByteArray(ExtraImageBytes);
				_imagePath = state.GetString(ExtraImagePath);
				_aspectRatio = state.GetInt(ExtraAspectRatio, 0);
				_fixedAspectRatio = state.GetBoolean(ExtraFixedAspectRatio, false);
				_width = state.GetInt(ExtraWidth, -1);
				_height = state.GetInt(ExtraHeight, -1);
			}

			if (string.IsNullOrWhiteSpace(_imagePath))
			{
				throw new ArgumentNullException(nameof(_imagePath));
			}

			if (!_imagePath.StartsWith("file://", StringComparison.InvariantCultureIgnoreCase) && !_imagePath.StartsWith(@"file:\\", StringComparison.InvariantCultureIgnoreCase))
			{
				switch (_imagePath[0])
				{
					case '/':
						_imagePath = "file://" + _imagePath;
						break;
					case '\\':
						_imagePath = @"file:\\" + _imagePath;
						break;
					default:
						_imagePath = @"file:///" + _imagePath;
						break;
				}
			}

			var androidUri = Uri.Parse(_imagePath);
			// A Java-side null can arrive as a managed wrapper with a zero handle, so both forms
			// are checked.
			if (androidUri == null || androidUri.Handle == IntPtr.Zero)
			{
				throw new ArgumentNullException(nameof(androidUri));
			}

			var builder = CropImage.Activity(androidUri);
			builder?.SetAutoZoomEnabled(false);

			Android.Content.Intent intent = null;
			try
			{
				// The fixed-ratio cases pass _width and _height, which ImageCropperImplementation
				// has already oriented to the photo; an unknown int value throws and is reported
				// through the catch below.
				switch ((AspectRatio)_aspectRatio)
				{
					case AspectRatio.OneToOne:
						builder?.SetFixAspectRatio(false);
						break;

					case AspectRatio.Original:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;

					case AspectRatio.Square:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;

					case AspectRatio.ThreeToTwo:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;
					case AspectRatio.FiveToThree:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;
					case AspectRatio.FourToThree:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;
					case AspectRatio.FiveToFour:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;
					case AspectRatio.SevenToFive:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;
					case AspectRatio.Hd169:
						builder?.SetFixAspectRatio(true);
						builder?.SetAspectRatio(_width, _height);
						break;

					case AspectRatio.Custom:
						if (_fixedAspectRatio)
						{
							builder?.SetFixAspectRatio(true);
							builder?.SetAspectRatio(_width, _height);
						}
						else
						{
							builder?.SetFixAspectRatio(false);
						}
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				// On recreation the builder is still configured above, but no new crop intent is
				// started.
				if (ran)
				{
					// this is a configuration change, so we don't want to repeat the image cropper intent.
					return;
				}

				intent = builder?.GetIntent(this);
				StartActivityForResult(intent, _id);
			}
			catch (Java.Lang.NullPointerException npe)
			{
				// Launch failures become error results, so the pending CropPhotoAsync task
				// completes with the exception.
				OnImageCropped(new ImageCroppedEventArgs(_id, npe));
				Finish();
			}
			catch (Exception e)
			{
				OnImageCropped(new ImageCroppedEventArgs(_id, e));
				Finish();
			}
			finally
			{
				// Runs on every path, including the early return for a configuration change, where
				// intent is still null.
				intent?.Dispose();
			}
		}

		protected override async void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
		{
			// Cancellation is detached first, so a later CancelRequested cannot finish this
			// activity after its result has arrived.
			ImageCropperImplementation.CancelRequested -= CancellationRequested;
			base.OnActivityResult(requestCode, resultCode, data);

			// Not the request we want to handle
			if (requestCode != _id)
			{
				return;
			}

			var result = CropImage.GetActivityResult(data);
			// Success needs both Result.Ok and an output URI; the incoming data intent is passed
			// back unchanged through SetResult.
			if (result?.Uri != null && resultCode == Result.Ok)
			{
				var retrieveImageResult = await GetCroppedImageFileAsync(requestCode, result?.Uri);

				OnImageCropped(retrieveImageResult);
				// Return the URI of the cropped image in case the one requested is not the same
				SetResult(Result.Ok, data);
			}
			else if ((int)resultCode == 204 || resultCode == Result.Canceled)
			{
				// Result code 204 and Result.Canceled both count as a user cancel; any other
				// outcome raises no event, and the activity finishes either way.
				OnImageCropped(new ImageCroppedEventArgs(requestCode, true));
				// The user cancelled the task
				SetResult(Result.Canceled);
			}

			Finish();
		}
	}
}
