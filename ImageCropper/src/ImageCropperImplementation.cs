/*
 * Starts the Android crop flow and exposes its result as a task. CropPhotoAsync reserves a request
 * id and claims the static CompletionSource slot, so only one crop can run at a time. It then
 * starts CustomCropImageActivity with an intent built by CreateCropperIntent and subscribes a
 * handler to that activity's ImageCropped event. Whichever of the handler and the token's
 * cancellation callback runs first takes the completion source atomically, completes it and
 * empties the slot for the next call. Cancellation also raises CancelRequested, so the running
 * activity closes itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using ImageCropper.Forms.Abstractions;

namespace ImageCropper.Droid
{
	/// <inheritdoc />
	[Android.Runtime.Preserve(AllMembers = true)]
	public class ImageCropperImplementation : IImageCropper
	{
		/// <summary>
		/// Set when a crop starts and cleared by whichever completion path runs first; because it
		/// is static, it is shared by all instances.
		/// </summary>
		internal static TaskCompletionSource<CroppedImageFile> CompletionSource;
		/// <summary>
		/// CustomCropImageActivity subscribes in OnCreate and unsubscribes in OnActivityResult;
		/// CloseHandler raises this event and then removes all subscribers.
		/// </summary>
		internal static event EventHandler CancelRequested;

		private readonly Context _context;
		private int _requestId;

		public ImageCropperImplementation()
		{
			_context = Android.App.Application.Context;
		}

		/// <summary>
		/// Returns the current counter and then advances it, wrapping after int.MaxValue, so the
		/// call that returns int.MaxValue is followed by one that returns 0.
		/// </summary>
		private int GetRequestId()
		{
			var id = _requestId;
			if (_requestId == int.MaxValue)
			{
				_requestId = 0;
			}
			else
			{
				_requestId++;
			}

			return id;
		}

		[SuppressMessage(
			"AndroidApi",
			"AND1300:TaskCompletionSource should have constructor that accepts TaskCreationOptions",
			Justification = "Don't have the possibility to create, only way to create TaskCompletionSource")]
		private Intent CreateCropperIntent(int id, string imagePath, CropImageOptions options = null)
		{
			// The intent carries the id, path and ratio extras that
			// CustomCropImageActivity.OnCreate reads; image bytes are always sent as null.
			var intent = new Intent(_context, typeof(CustomCropImageActivity));
			intent.PutExtra(CustomCropImageActivity.ExtraId, id);
			intent.PutExtra(CustomCropImageActivity.ExtraImageBytes, (byte[])null);
			intent.PutExtra(CustomCropImageActivity.ExtraImagePath, imagePath);

			options = options ?? new CropImageOptions();

			// The file is decoded only to learn its size; if decoding fails, width and height stay
			// 0 and every orientation test below takes the portrait branch.
			var bitmapOptions = new BitmapFactory.Options();
			var photo = BitmapFactory.DecodeFile(imagePath, bitmapOptions);
			var width = 0;
			var height = 0;
			if (photo != null && photo.Handle != IntPtr.Zero)
			{
				width = photo.Width;
				height = photo.Height;
			}

			if (options.AspectRatio.HasValue)
			{
				intent.PutExtra(CustomCropImageActivity.ExtraAspectRatio, (int)options.AspectRatio.Value);
				switch (options.AspectRatio.Value)
				{
					case AspectRatio.OneToOne:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, false);
						intent.PutExtra(CustomCropImageActivity.ExtraWidth, -1);
						intent.PutExtra(CustomCropImageActivity.ExtraHeight, -1);
						break;
					}
					case AspectRatio.Original:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						// Original uses the photo's own pixel size as the ratio, for example 4000
						// by 3000.
						intent.PutExtra(CustomCropImageActivity.ExtraWidth, width);
						intent.PutExtra(CustomCropImageActivity.ExtraHeight, height);
						break;
					}
					case AspectRatio.Square:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						intent.PutExtra(CustomCropImageActivity.ExtraWidth, 1);
						intent.PutExtra(CustomCropImageActivity.ExtraHeight, 1);
						break;
					}
					case AspectRatio.ThreeToTwo:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						// Fixed ratios follow the photo's orientation: a 4000x3000 photo gets 3 by
						// 2, while a 3000x4000 photo or a square one gets 2 by 3.
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 3);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 2);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 2);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 3);
						}
						break;
					}
					case AspectRatio.FiveToThree:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 5);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 3);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 3);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 5);
						}
						break;
					}
					case AspectRatio.FourToThree:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 4);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 3);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 3);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 4);
						}
						break;
					}
					case AspectRatio.FiveToFour:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 5);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 4);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 4);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 5);
						}
						break;
					}
					case AspectRatio.SevenToFive:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 7);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 5);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 5);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 7);
						}
						break;
					}
					case AspectRatio.Hd169:
					{
						intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
						if (width > height)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 16);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 9);
						}
						else
						{
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, 9);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, 16);
						}
						break;
					}
					case AspectRatio.Custom:
					{
						// A custom ratio is reordered to match the photo: (16, 9) is sent as 16 by
						// 9 for a landscape photo and as 9 by 16 for a portrait one. Both terms
						// are truncated to int, so 1.5 becomes 1.
						if (options.CustomAspectRatio.HasValue)
						{
							intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, true);
							if (width > height)
							{
								if ((int)options.CustomAspectRatio.Value.Width > (int)options.CustomAspectRatio.Value.Height)
								{
									intent.PutExtra(CustomCropImageActivity.ExtraWidth, (int)options.CustomAspectRatio.Value.Width);
									intent.PutExtra(CustomCropImageActivity.ExtraHeight, (int)options.CustomAspectRatio.Value.Height);
								}
								else
								{
									intent.PutExtra(CustomCropImageActivity.ExtraWidth, (int)options.CustomAspectRatio.Value.Height);
									intent.PutExtra(CustomCropImageActivity.ExtraHeight, (int)options.CustomAspectRatio.Value.Width);
								}
							}
							else
							{
								if ((int)options.CustomAspectRatio.Value.Width > (int)options.CustomAspectRatio.Value.Height)
								{
									intent.PutExtra(CustomCropImageActivity.ExtraWidth, (int)options.CustomAspectRatio.Value.Height);
									intent.PutExtra(CustomCropImageActivity.ExtraHeight, (int)options.CustomAspectRatio.Value.Width);
								}
								else
								{
									intent.PutExtra(CustomCropImageActivity.ExtraWidth, (int)options.CustomAspectRatio.Value.Width);
									intent.PutExtra(CustomCropImageActivity.ExtraHeight, (int)options.CustomAspectRatio.Value.Height);
								}
							}
						}
						else
						{
							// A Custom ratio with no value leaves the crop box free.
							intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, false);
							intent.PutExtra(CustomCropImageActivity.ExtraWidth, -1);
							intent.PutExtra(CustomCropImageActivity.ExtraHeight, -1);
						}
						break;
					}
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else
			{
				// When no ratio is requested, the intent is sent as OneToOne with no fixed ratio.
				intent.PutExtra(CustomCropImageActivity.ExtraAspectRatio, (int)AspectRatio.OneToOne);
				intent.PutExtra(CustomCropImageActivity.ExtraFixedAspectRatio, false);
				intent.PutExtra(CustomCropImageActivity.ExtraWidth, -1);
				intent.PutExtra(CustomCropImageActivity.ExtraHeight, -1);
			}

			// Android requires NewTask when an activity is started from a non-activity context,
			// and _context holds the application context.
			intent.SetFlags(ActivityFlags.NewTask);

			return intent;
		}


		/// <inheritdoc />
		public Task<bool> Initialize()
		{
			return Task.FromResult(true);
		}

		/// <inheritdoc />
		[SuppressMessage(
			"AndroidApi",
			"AND1300:TaskCompletionSource should have constructor that accepts TaskCreationOptions",
			Justification = "Don't have the possibility to create, only way to create TaskCompletionSource")]
		public Task<CroppedImageFile> CropPhotoAsync(string imagePath, CropImageOptions options = null, CancellationToken token = default)
		{
			if (string.IsNullOrWhiteSpace(imagePath))
			{
				throw new ArgumentNullException("Argument imagePath cannot be null.");
			}

			options = options ?? new CropImageOptions();
			// The id is taken before the cancellation check, so a call whose token is already
			// cancelled still advances the counter and returns a completed null task.
			var id = GetRequestId();

			if (token.IsCancellationRequested)
			{
				return Task.FromResult<CroppedImageFile>(null);
			}

			// The id becomes the task's AsyncState. CompareExchange installs this source only when
			// none is pending, so a concurrent second call throws.
			var cts = new TaskCompletionSource<CroppedImageFile>(id);
			if (Interlocked.CompareExchange(ref CompletionSource, cts, null) != null)
			{
				throw new InvalidOperationException("Only one operation can be active at a time");
			}

			_context.StartActivity(CreateCropperIntent(id, imagePath, options));
			// If the token is already cancelled at this point, Register runs CloseHandler
			// immediately on this thread.
			token.Register(CloseHandler);

			void Handler(object s, ImageCroppedEventArgs e)
			{
				// Exchange lets only one of Handler and CloseHandler take the source; the other
				// one sees null and returns.
				var tcs = Interlocked.Exchange(ref CompletionSource, null);

				if (tcs == null)
				{
					return;
				}

				CustomCropImageActivity.ImageCropped -= Handler;
				if (e.RequestId != id)
				{
					return;
				}

				// A cancel completes the task with null, an error faults the task, and otherwise
				// the task receives the cropped file.
				if (e.IsCanceled)
				{
					tcs.SetResult(null);
				}
				else if (e.Error != null)
				{
					tcs.SetException(e.Error);
				}
				else
				{
					tcs.SetResult(e.CroppedImageFileFile);
				}
			}

			void CloseHandler()
			{
				var cancel = Interlocked.Exchange(ref CompletionSource, null);
				if (cancel == null)
				{
					return;
				}

				CustomCropImageActivity.ImageCropped -= Handler;
				// Raising CancelRequested makes a running CustomCropImageActivity finish its crop
				// child and itself; all subscribers are then removed.
				CancelRequested?.Invoke(null, EventArgs.Empty);
				CancelRequested = null;
				// Token cancellation completes the task with null, the same result as a user
				// cancel.
				cancel.SetResult(null);
			}

			// The handler is attached after the activity is started, and it stays attached until a
			// result or a cancellation removes it.
			CustomCropImageActivity.ImageCropped += Handler;

			return cts.Task;
		}


	}
}
