/*
 * Drives the form where a user enters a driving license (number, expiry date, country, license
 * type, and front, back and selfie photos), then submits it or, inside a multi-step verification
 * flow, skips it. The constructor wires reactive pipelines. Each photo pairs a captured local file
 * with a server image, and that pair yields both the shown ImageSource and the string validated as
 * the photo's path. The loaded DrivingLicense prefills empty fields and decides edit rights,
 * rejection notes and the button caption. InitializeAsync loads settings, the driver profile and
 * the country list, and the commands capture photos through a preview page, pick a country, and
 * submit or skip. Whether the page is a flow step depends only on a UserDocumentStatusTracker
 * passed in navigation, whose action status changes on entry, skip, submit and back navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Converters;
using Dalberex.Common.Enums;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Settings;
using Dalberex.Common.Validations.Commands;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
	/// <summary>
	/// View model for the license form; all reactive wiring sits in the constructor, and every
	/// subscription is added to Disposal so it ends when Disposal is disposed.
	/// </summary>
	public sealed class DrivingLicensePageViewModel : ReactivePageViewModel
	{
		#region Services

		/// <summary>
		/// Injected once and only read afterwards; the dialog service shows confirm and success
		/// alerts, and the popup service returns the chosen country.
		/// </summary>
		private readonly IPageDialogService _pageDialogService;
		private readonly IPopUpService _popUpService;
		private readonly IUserSettingsManager _userSettingsManager;
		private readonly IMediaHelper _mediaHelper;
		private readonly ICountryService _countryService;
		private readonly IIdentityService _identityService;

		#endregion

		#region Constructor

		public DrivingLicensePageViewModel(INavigationService navigationService,
			ICultureManager cultureManager,
			IExceptionHandler exceptionHandler,
			IPageDialogService pageDialogService,
			IPopUpService popUpService,
			IUserSettingsManager userSettingsManager,
			IMediaHelper mediaHelper,
			ICountryService countryService,
			IIdentityService identityService) : base(navigationService, cultureManager)
		{
			_pageDialogService = pageDialogService;
			_popUpService = popUpService;
			_userSettingsManager = userSettingsManager;
			_mediaHelper = mediaHelper;
			_countryService = countryService;
			_identityService = identityService;

			// Each ValidatableObject exists before any pipeline below writes its Value, since
			// WhenAnyValue emits the current property values as soon as it is subscribed.
			CountryName = new ValidatableObject<string>();
			LicenseNumber = new ValidatableObject<string>();
			FrontLicenseImagePath = new ValidatableObject<string>();
			BackLicenseImagePath = new ValidatableObject<string>();
			SelfieLicenseImagePath = new ValidatableObject<string>();
			ExpiryDateValue = new ValidatableObject<string>();

			// Picker entries whose values are the LicenseType names, Local listed first and
			// International second.
			IdentityTypes = new ObservableCollection<BaseLookup>
			{
				new BaseLookup(Resources.AppResource.local, LicenseType.Local.ToString()),
				new BaseLookup(Resources.AppResource.international, LicenseType.International.ToString())
			};

			// Each image pair couples a freshly captured local file (OnDisk) with the server Image
			// (Current); both derived values below are recomputed whenever either side changes.
			var frontData = this.WhenAnyValue(
				vm => vm.OnDiskFrontImage,
				vm => vm.CurrentFrontImage);

			var backData = this.WhenAnyValue(
				vm => vm.OnDiskBackImage,
				vm => vm.CurrentBackImage);

			var selfieData = this.WhenAnyValue(
				vm => vm.OnDiskSelfieImage,
				vm => vm.CurrentSelfieImage);

			var expiryDate = this.WhenAnyValue(
				vm => vm.SelectedExpiryDate);

			// True only when a tracker was passed in and it carries a UserVerificationStatus; this
			// marks the page as a flow step and feeds IsPartOfProcess and the skip gate.
			var isDriverLicenseSubmittedSignal = this.WhenAnyValue(
				vm => vm.UserDocumentStatusTracker,
				vm => vm.UserDocumentStatusTracker.UserVerificationStatus,
				(userDocumentStatusTracker, userVerificationStatus) =>
					userDocumentStatusTracker != null && userVerificationStatus != null);

			var userProfileCountry = this.WhenAnyValue(
				vm => vm.Country);

			var userSettings = this.WhenAnyValue(
				vm => vm.UserSettings);

			var drivingLicense = this.WhenAnyValue(
				vm => vm.DrivingLicense);

			// Display source: a local file wins and is streamed directly; otherwise the server
			// Image is loaded at big size; with neither the preview is null.
			frontData
				.Select(tuple => tuple.Item1 is null
					? tuple.Item2 is null ? null : ImageManager.GetImageSource(tuple.Item2, size: ImageSize.Big)
					: ImageSource.FromStream(tuple.Item1.GetStream))
				.ToPropertyEx(this, vm => vm.FrontImage)
				.DisposeWith(Disposal);

			// Value checked by the required-image validation: with a server Image, its non-blank
			// ImageCode, else its non-blank Url, else null; the local path is used only while no
			// server Image is set. For example, a blank code with Url "u" gives "u".
			frontData
				.Select(tuple => tuple.Item2 is null
					? tuple.Item1?.Path
					: !string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
						? tuple.Item2.ImageCode
						: string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url)
				.Subscribe(s => FrontLicenseImagePath.Value = s)
				.DisposeWith(Disposal);

			// Same display rule as the front image, applied to the back pair.
			backData
				.Select(tuple => tuple.Item1 is null
					? tuple.Item2 is null ? null : ImageManager.GetImageSource(tuple.Item2, size: ImageSize.Big)
					: ImageSource.FromStream(tuple.Item1.GetStream))
				.ToPropertyEx(this, vm => vm.BackImage)
				.DisposeWith(Disposal);

			// Same path rule as the front image; the result feeds BackLicenseImagePath for
			// validation.
			backData
				.Select(tuple => tuple.Item2 is null
					? tuple.Item1?.Path
					: !string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
						? tuple.Item2.ImageCode
						: string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url)
				.Subscribe(s => BackLicenseImagePath.Value = s)
				.DisposeWith(Disposal);

			// Same display rule, applied to the selfie pair.
			selfieData
				.Select(tuple => tuple.Item1 is null
					? tuple.Item2 is null ? null : ImageManager.GetImageSource(tuple.Item2, size: ImageSize.Big)
					: ImageSource.FromStream(tuple.Item1.GetStream))
				.ToPropertyEx(this, vm => vm.SelfieImage)
				.DisposeWith(Disposal);

			// Same path rule; the result feeds SelfieLicenseImagePath for validation.
			selfieData
				.Select(tuple => tuple.Item2 is null
					? tuple.Item1?.Path
					: !string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
						? tuple.Item2.ImageCode
						: string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url)
				.Subscribe(s => SelfieLicenseImagePath.Value = s)
				.DisposeWith(Disposal);

			// Null, or a zero-tick date (DateTime.MinValue), clears ExpiryDateValue; any other
			// date is formatted in the date-picker format, so the expiry validation sees a string.
			expiryDate
				.Select(selectedExpiryDate =>
					selectedExpiryDate is { Ticks: > 0 }
						? new DateTimeHandler(selectedExpiryDate.Value, DateFormat.mmddyyyy_From_DatePicker)
							.Value
						: null)
				.Subscribe(s => ExpiryDateValue.Value = s)
				.DisposeWith(Disposal);

			isDriverLicenseSubmittedSignal
				.ToPropertyEx(this, vm => vm.IsPartOfProcess)
				.DisposeWith(Disposal);

			// A rejection reason is shown only for a Rejected license with non-blank reason text;
			// any other status hides it even if text is present.
			drivingLicense.Select(drivingLicense =>
					drivingLicense is { VerificationStatus : (int)VerificationStatus.Rejected }
					&& !string.IsNullOrWhiteSpace(drivingLicense.RejectionReason))
				.ToPropertyEx(this, vm => vm.HasReason)
				.DisposeWith(Disposal);

			// Same rule as HasReason, applied to RejectionComment.
			drivingLicense.Select(drivingLicense =>
					drivingLicense is { VerificationStatus : (int)VerificationStatus.Rejected }
					&& !string.IsNullOrWhiteSpace(drivingLicense.RejectionComment))
				.ToPropertyEx(this, vm => vm.HasComment)
				.DisposeWith(Disposal);

			// Editing is open only for NotSubmitted, Rejected or Expired; a null license is cast
			// from 0, so its result depends on which enum member has that value.
			drivingLicense
				.Select(
					drivingLicense =>
						(VerificationStatus)(drivingLicense?.VerificationStatus ?? default) is
							VerificationStatus.NotSubmitted or VerificationStatus.Rejected
							or VerificationStatus.Expired)
				.ToPropertyEx(this, vm => vm.IsUserAllowedToEdit)
				.DisposeWith(Disposal);

			// License type from settings and license. While either is null it is Local; otherwise
			// a settings country code starting with "EG" in any case gives Local, and any other or
			// missing code gives International (for example "us" gives International).
			var drivingLicenseTypeObs = userSettings.CombineLatest(drivingLicense)
				.Select(changed =>
				{
					var (settings, license) = changed;
					if (settings == null || license == null)
					{
						return LicenseType.Local;
					}

					if (settings.CountryCode?.StartsWith("EG", StringComparison.InvariantCultureIgnoreCase) != true)
					{
						return LicenseType.International;
					}

					return LicenseType.Local;
				});

			// Status used for the caption: the loaded license's own status when one exists, else
			// the status stored in settings, else NotSubmitted.
			var userSettingVerificationStatusOrDrivingLicenseVerificationStatusObs =
				userSettings.CombineLatest(drivingLicense)
					.Select(changed =>
					{
						var (settings, license) = changed;

						return license == null
							? settings?.DrivingLicenseStatus ?? VerificationStatus.NotSubmitted
							: (VerificationStatus)license.VerificationStatus;
					});

			// Inside the flow the caption is always save-and-continue; outside it, Rejected or
			// Expired gives re-submit and every other status gives submit.
			this.WhenAnyValue(vm => vm.IsPartOfProcess)
				.CombineLatest(userSettingVerificationStatusOrDrivingLicenseVerificationStatusObs)
				.Select(changed =>
				{
					var (isPartOfProcess, verificationStatus) = changed;

					return !isPartOfProcess
						? verificationStatus is VerificationStatus.Rejected or VerificationStatus.Expired
							? Resources.AppResource.reSubmit
							: Resources.AppResource.submit
						: Resources.AppResource.saveAndContinue;
				})
				.ToPropertyEx(this, vm => vm.SaveButtonText)
				.DisposeWith(Disposal);

			// Prefills from the loaded license but only fills fields that are still empty, so a
			// later DrivingLicense update never overwrites what the user typed, captured or
			// picked; a null license changes nothing.
			drivingLicense
				.Subscribe(drivingLicense =>
				{
					if (drivingLicense is null)
					{
						return;
					}

					// Number
					if (string.IsNullOrWhiteSpace(LicenseNumber.Value))
					{
						LicenseNumber.Value = drivingLicense.Number;
					}

					// Images
					CurrentFrontImage ??= drivingLicense.FrontImage;
					// Only empty image slots are filled; each assignment reruns its image
					// pipeline, which yields the shown source and the validated code or Url.
					CurrentBackImage ??= drivingLicense.BackImage;
					CurrentSelfieImage ??= drivingLicense.SelfieImage;

					// Expiry date
					if (!SelectedExpiryDate.HasValue && !string.IsNullOrWhiteSpace(drivingLicense.ExpiryDate))
					{
						// The server string is parsed with its server format into a date; the
						// expiry pipeline then reformats it into ExpiryDateValue.
						SelectedExpiryDate = new DateTimeHandler(drivingLicense.ExpiryDate,
							DateFormat.mmddyyyy_From_Server).Date;
					}
				})
				.DisposeWith(Disposal);

			// Type from the chosen country: a null country or code, or a code starting with "EG",
			// gives Local; any other code gives International. Both this and the settings-based
			// stream write SelectedIdentityTypeIndex, so whichever emits last wins.
			userProfileCountry
				.Subscribe(
					userCountry => SelectedIdentityTypeIndex =
						userCountry?.CountryCode?.StartsWith("EG", StringComparison.InvariantCultureIgnoreCase) !=
						false
							? LicenseType.Local
							: LicenseType.International)
				.DisposeWith(Disposal);

			drivingLicenseTypeObs
				.Subscribe(innerDriversLicenseTypeObs =>
					SelectedIdentityTypeIndex = innerDriversLicenseTypeObs)
				.DisposeWith(Disposal);

			// Errors thrown by any command created below go to the shared Exceptions stream and
			// from there to the injected handler.
			Exceptions
				.Subscribe(exceptionHandler.Handle)
				.DisposeWith(Disposal);

			// Photo commands are gated only by NoCommandsIsExecuting, so they stay available even
			// when editing is not allowed.
			CaptureFrontLicenseImageCommand =
				ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureFrontLicenseImageCommand,
					NoCommandsIsExecuting, Exceptions);

			CaptureBackLicenseImageCommand =
				ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureBackLicenseImageCommand,
					NoCommandsIsExecuting, Exceptions);

			CaptureSelfieLicenseImageCommand =
				ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureSelfieLicenseImageCommand,
					NoCommandsIsExecuting, Exceptions);

			// Skip needs both no running command and the in-flow signal, so it is disabled when
			// the page is opened outside the flow.
			var skipLicenseCanExecute = NoCommandsIsExecuting
				.CombineLatest(isDriverLicenseSubmittedSignal)
				.Select(ReactiveHelpers.CanExecuteCombiner);
			SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand, skipLicenseCanExecute, Exceptions);

			// Re-evaluated whenever edit rights, type, any field value or the country changes;
			// only the edit flag is read from the arguments, and the checks below run in a fixed
			// order.
			var submitLicenseCanExecute = NoCommandsIsExecuting
				.CombineLatest(
					this.WhenAnyValue(
						vm => vm.IsUserAllowedToEdit,
						vm => vm.SelectedIdentityTypeIndex,
						vm => vm.LicenseNumber.Value,
						vm => vm.FrontLicenseImagePath.Value,
						vm => vm.BackLicenseImagePath.Value,
						vm => vm.SelfieLicenseImagePath.Value,
						vm => vm.ExpiryDateValue.Value,
						vm => vm.Country,
						(isUserAllowedToEdit, _, _, _, _, _, _, _) =>
						{
							if (!isUserAllowedToEdit)
							{
								return false;
							}

							// Each field's validation command runs before its Validate call;
							// evaluation stops at the first failing field, so later fields are not
							// validated in that pass.
							ValidateLicenseNumberCommand.TryExecuteCommand();

							if (!LicenseNumber.Validate())
							{
								return false;
							}

							ValidateFrontImageRequiredCommand.TryExecuteCommand();

							if (!FrontLicenseImagePath.Validate())
							{
								return false;
							}

							ValidateBackImageRequiredCommand.TryExecuteCommand();

							if (!BackLicenseImagePath.Validate())
							{
								return false;
							}

							ValidateSelfieImageRequiredCommand.TryExecuteCommand();

							if (!SelfieLicenseImagePath.Validate())
							{
								return false;
							}

							ValidateExpiryDateCommand.TryExecuteCommand();

							if (!ExpiryDateValue.Validate())
							{
								return false;
							}

							// Country has no ValidatableObject of its own; submitting reads its
							// CountryCode, so without a country submit stays disabled.
							if (Country is null)
							{
								return false;
							}

							return true;
						})
				).Select(ReactiveHelpers.CanExecuteCombiner);

			SubmitLicenseCommand =
				ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitLicenseCommand, submitLicenseCanExecute, Exceptions);

			// Choosing a country follows the same edit rule as submitting.
			var chooseCountryCanExecute = NoCommandsIsExecuting
				.CombineLatest(this.WhenAnyValue(vm => vm.IsUserAllowedToEdit))
				.Select(ReactiveHelpers.CanExecuteCombiner);
			ChooseCountryCommand =
				ReactiveHelpers.CreateCommandFromTask(ExecuteChooseCountryCommand, chooseCountryCanExecute, Exceptions);

			// IsBusy is derived from the same shared NoCommandsIsExecuting stream that gates the
			// commands.
			SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

			// Runs after every command is created, because each IsExecuting stream is read here to
			// register the six commands as non-parallel.
			RegisterNonParallelCommands(
				CaptureFrontLicenseImageCommand.IsExecuting,
				CaptureBackLicenseImageCommand.IsExecuting,
				CaptureSelfieLicenseImageCommand.IsExecuting,
				SkipCommand.IsExecuting,
				SubmitLicenseCommand.IsExecuting,
				ChooseCountryCommand.IsExecuting);
		}

		#endregion

		#region Bindable Properties

		/// <summary>
		/// Despite the name it holds a LicenseType, not a list index; the two country-based streams
		/// set it, and submit reads it.
		/// </summary>
		[Reactive]
		public LicenseType SelectedIdentityTypeIndex { get; set; }

		[Reactive]
		public ObservableCollection<BaseLookup> IdentityTypes { get; set; }

		[Reactive]
		public DrivingLicenseProfile DrivingLicense { get; set; }

		[Reactive]
		public ValidatableObject<string> CountryName { get; set; }

		[Reactive]
		public ValidatableObject<string> LicenseNumber { get; set; }

		/// <summary>
		/// Expression-bodied: every read builds a new validation command bound to LicenseNumber and
		/// its label.
		/// </summary>
		public DelegateCommand ValidateLicenseNumberCommand =>
			new RequiredValidationCommand<string>(LicenseNumber, Resources.AppResource.licenseNumber);

		[Reactive]
		public ValidatableObject<string> FrontLicenseImagePath { get; set; }

		public DelegateCommand ValidateFrontImageRequiredCommand =>
			new RequiredValidationCommand<string>(FrontLicenseImagePath, Resources.AppResource.image);

		[Reactive]
		public ValidatableObject<string> BackLicenseImagePath { get; set; }

		public DelegateCommand ValidateBackImageRequiredCommand =>
			new RequiredValidationCommand<string>(BackLicenseImagePath, Resources.AppResource.image);

		[Reactive]
		public ValidatableObject<string> SelfieLicenseImagePath { get; set; }

		public DelegateCommand ValidateSelfieImageRequiredCommand =>
			new RequiredValidationCommand<string>(SelfieLicenseImagePath, Resources.AppResource.image);

		[Reactive]
		public DateTime? SelectedExpiryDate { get; set; }

		[Reactive]
		public ValidatableObject<string> ExpiryDateValue { get; set; }

		/// <summary>
		/// Validates the formatted expiry string, not SelectedExpiryDate itself.
		/// </summary>
		public DelegateCommand ValidateExpiryDateCommand =>
			new ExpiryDateValidationCommand<string>(ExpiryDateValue);

		/// <summary>
		/// Null until InitializeAsync finds the user's country or one is picked; submit stays
		/// disabled while it is null.
		/// </summary>
		[Reactive]
		public UserCountry Country { get; set; }

		/// <summary>
		/// Combined with DrivingLicense to choose the license type and the fallback status for the
		/// caption.
		/// </summary>
		[Reactive]
		public UserSettings UserSettings { get; set; }

		[Reactive]
		public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; }

		/// <summary>
		/// Local file from the last front capture; when set, it takes precedence for display over
		/// CurrentFrontImage.
		/// </summary>
		[Reactive]
		public MediaFile OnDiskFrontImage { get; set; }

		/// <summary>
		/// Server image for the front side, loaded from the license or returned by a capture; its
		/// ImageCode is what gets submitted.
		/// </summary>
		[Reactive]
		public Image CurrentFrontImage { get; set; }

		[Reactive]
		public MediaFile OnDiskBackImage { get; set; }

		[Reactive]
		public Image CurrentBackImage { get; set; }

		[Reactive]
		public MediaFile OnDiskSelfieImage { get; set; }

		[Reactive]
		public Image CurrentSelfieImage { get; set; }

		#endregion

		#region Observable Properties

		/// <summary>
		/// These are produced only by the constructor's ToPropertyEx pipelines and have no setter
		/// of their own.
		/// </summary>
		[ObservableAsProperty]
		public bool IsUserAllowedToEdit { get; }

		[ObservableAsProperty]
		public bool IsPartOfProcess { get; }

		[ObservableAsProperty]
		public bool HasReason { get; }

		[ObservableAsProperty]
		public bool HasComment { get; }

		[ObservableAsProperty]
		public ImageSource FrontImage { get; }

		[ObservableAsProperty]
		public ImageSource BackImage { get; }

		[ObservableAsProperty]
		public ImageSource SelfieImage { get; }

		[ObservableAsProperty]
		public string SaveButtonText { get; }

		#endregion

		#region Reactive Commands

		public ReactiveCommand<Unit, Unit> CaptureFrontLicenseImageCommand { get; set; }

		public ReactiveCommand<Unit, Unit> CaptureBackLicenseImageCommand { get; set; }

		public ReactiveCommand<Unit, Unit> CaptureSelfieLicenseImageCommand { get; set; }

		public ReactiveCommand<Unit, Unit> SubmitLicenseCommand { get; set; }

		public ReactiveCommand<Unit, Unit> SkipCommand { get; set; }

		public ReactiveCommand<Unit, Unit> ChooseCountryCommand { get; set; }

		#endregion

		#region Command Executions

		/// <summary>
		/// Opens the front photo in a preview page with edit, download and delete, or starts the
		/// camera directly when no image is shown yet.
		/// </summary>
		private async Task ExecuteCaptureFrontLicenseImageCommand()
		{
			var imagePreview = new ImagePreview
			{
				Image = FrontImage,
				Stream = OnDiskFrontImage,
				EnableEdit = true,
				EnableDownload = true,
				CanDelete = true,
			};

			// A cancelled capture (no payload or no file) returns null and leaves both image
			// properties untouched; otherwise both are set, and the preview is then given the
			// recomputed FrontImage.
			imagePreview.RetakeAction = async () =>
			{
				var imagePayload = await _mediaHelper.TakePhotoAsync("FrontLicense",
					AzureCloudStorageContainer.Custom);
				if (imagePayload?.MediaFile is null)
				{
					return null;
				}

				CurrentFrontImage = imagePayload.Image;
				OnDiskFrontImage = imagePayload.MediaFile;

				imagePreview.Image = FrontImage;

				return FrontImage;
			};

			// Removes the uploaded image from storage when it has a code, then clears both
			// properties so FrontImage becomes null and the preview is emptied.
			imagePreview.DeleteAction = () =>
			{
				if (!string.IsNullOrWhiteSpace(CurrentFrontImage?.ImageCode))
				{
					_mediaHelper.DeleteImageAsync(CurrentFrontImage.ImageCode, AzureCloudStorageContainer.Custom);
				}

				CurrentFrontImage = null;
				OnDiskFrontImage = null;

				imagePreview.Image = FrontImage;
			};

			// With nothing to preview the camera opens straight away; the null-coalesced task
			// covers a preview whose RetakeAction is unset.
			if (imagePreview.Image == null)
			{
				await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult((ImageSource)null));
			}
			else
			{
				await NavigationService.NavigateAsync("Dalberex_ImagePreview",
					new NavigationParameters { { "ImagePreview", imagePreview } });
			}
		}


		/// <summary>
		/// Same flow as the front photo, for the back side and under its own capture name.
		/// </summary>
		private async Task ExecuteCaptureBackLicenseImageCommand()
		{
			var imagePreview = new ImagePreview
			{
				Image = BackImage,
				Stream = OnDiskBackImage,
				EnableEdit = true,
				EnableDownload = true,
				CanDelete = true,
			};

			imagePreview.RetakeAction = async () =>
			{
				var imagePayload =
					await _mediaHelper.TakePhotoAsync("BackLicense",
						AzureCloudStorageContainer.Custom);
				if (imagePayload?.MediaFile is null)
				{
					return null;
				}


				CurrentBackImage = imagePayload.Image;
				OnDiskBackImage = imagePayload.MediaFile;

				imagePreview.Image = BackImage;

				return BackImage;
			};

			imagePreview.DeleteAction = () =>
			{
				if (!string.IsNullOrWhiteSpace(CurrentBackImage?.ImageCode))
				{
					_mediaHelper.DeleteImageAsync(CurrentBackImage.ImageCode, AzureCloudStorageContainer.Custom);
				}

				CurrentBackImage = null;
				OnDiskBackImage = null;

				imagePreview.Image = BackImage;
			};

			if (imagePreview.Image == null)
			{
				await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult((ImageSource)null));
			}
			else
			{
				await NavigationService.NavigateAsync("Dalberex_ImagePreview",
					new NavigationParameters { { "ImagePreview", imagePreview } });
			}
		}

		private async Task ExecuteCaptureSelfieLicenseImageCommand()
		{
			{
				// The selfie preview sets only the edit flag, leaving download and delete flags
				// unset, though a DeleteAction is still attached below.
				var imagePreview = new ImagePreview
				{
					Image = SelfieImage,
					Stream = OnDiskSelfieImage,
					EnableEdit = true,
				};

				imagePreview.RetakeAction = async () =>
				{
					var imagePayload = await _mediaHelper.TakePhotoAsync("SelfieLicense",
						AzureCloudStorageContainer.Custom);
					if (imagePayload?.MediaFile is null)
					{
						return null;
					}


					CurrentSelfieImage = imagePayload.Image;
					OnDiskSelfieImage = imagePayload.MediaFile;

					imagePreview.Image = SelfieImage;

					return SelfieImage;
				};

				imagePreview.DeleteAction = () =>
				{
					if (!string.IsNullOrWhiteSpace(CurrentSelfieImage?.ImageCode))
					{
						_mediaHelper.DeleteImageAsync(CurrentSelfieImage.ImageCode, AzureCloudStorageContainer.Custom);
					}

					CurrentSelfieImage = null;
					OnDiskSelfieImage = null;

					imagePreview.Image = SelfieImage;
				};

				if (imagePreview.Image == null)
				{
					await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult((ImageSource)null));
				}
				else
				{
					await NavigationService.NavigateAsync("Dalberex_ImagePreview",
						new NavigationParameters { { "ImagePreview", imagePreview } });
				}
			}
		}

		/// <summary>
		/// Cancelling the confirmation leaves everything as it is. On confirm, the license step is
		/// marked Skipped and the tracker travels on to payment when payment is required, or else
		/// to the thank-you page.
		/// </summary>
		private async Task ExecuteSkipCommand()
		{
			var displayAlert = await _pageDialogService.DisplayAlertAsync(Common.Resources.AppResource.dalberex, Resources.AppResource.laterErrorMessage, Resources.AppResource.ok, Resources.AppResource.back);

			if (displayAlert)
			{
				UserDocumentStatusTracker.DriversLicenseActionStatus = ActionStatus.Skipped;
				if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
				{
					await NavigationService.NavigateAsync(
						"Payment_PreferredPaymentMethod",
						new NavigationParameters { { "UserDocumentStatusTracker", UserDocumentStatusTracker } });
				}
				else
				{
					await NavigationService.NavigateAsync(
						"Identity_VerificationThankYou",
						new NavigationParameters { { "UserDocumentStatusTracker", UserDocumentStatusTracker } });
				}
			}
		}


		/// <summary>
		/// Sends the server image codes, not local paths; the expiry is formatted with the plain
		/// mmddyyyy format rather than the picker format used for validation.
		/// </summary>
		private async Task ExecuteSubmitLicenseCommand()
		{
			var drivingLicense = new Models.DrivingLicense
			{
				FrontImageCode = CurrentFrontImage?.ImageCode,
				BackImageCode = CurrentBackImage?.ImageCode,
				SelfieImage = CurrentSelfieImage?.ImageCode,
				Number = LicenseNumber.Value,
				ExpiryDate = new DateTimeHandler(SelectedExpiryDate.Value, DateFormat.mmddyyyy)
					.Value,
				CountryCode = Country.CountryCode,
				LicenseType = (int)SelectedIdentityTypeIndex == (int)LicenseType.Local
					? nameof(LicenseType.Local)
					: nameof(LicenseType.International)
			};

			await _identityService.UpdateDrivingLicense(drivingLicense);

			// After the update, settings are marked as submitted and unverified with status
			// Submitted and saved, and an analytics event is tracked under the sanitized user id.
			var userSettings = await _userSettingsManager.GetSettings();
			userSettings.IsDriverLicenseSubmitted = true;
			userSettings.IsDriverLicenseVerified = false;
			userSettings.DrivingLicenseStatus = VerificationStatus.Submitted;
			await _userSettingsManager.UpdateProfile(userSettings);

			Segment.Analytics.Client.Track(
				UserSessionHelper.GetSanitizedUserSettingsSegmentId(userSettings),
				"Driving License Submitted",
				ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings).Flatten(),
				Settings.SegmentContext);

			// Outside the flow, a success alert is shown and the page closes; inside it, the step
			// is marked Completed and navigation continues as in skip.
			if (!IsPartOfProcess)
			{
				await _pageDialogService.DisplayAlertAsync(null, Resources.AppResource.drivingLicenseSuccessfullySubmitted, AppResource.ok);

				await NavigationService.GoBackAsync();

				return;
			}

			UserDocumentStatusTracker.DriversLicenseActionStatus = ActionStatus.Completed;
			if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
			{
				await NavigationService.NavigateAsync(
					"Payment_PreferredPaymentMethod",
					new NavigationParameters { { "UserDocumentStatusTracker", UserDocumentStatusTracker } });
			}
			else
			{
				await NavigationService.NavigateAsync(
					"Identity_VerificationThankYou",
					new NavigationParameters { { "UserDocumentStatusTracker", UserDocumentStatusTracker } });
			}
		}

		/// <summary>
		/// A cancelled popup gives null and changes nothing; a choice sets Country, which
		/// re-derives the license type and the submit gate, and updates the shown name.
		/// </summary>
		private async Task ExecuteChooseCountryCommand()
		{
			if (await _popUpService.ShowResultPopUpAsync<UserCountry>("Identity_SelectCountryPopUp")
				is { } country)
			{
				Country = country;
				CountryName.Value = Country.Name;
			}
		}

		#endregion

		#region Navigation Aware Overrides

		/// <summary>
		/// A passed tracker makes the page a flow step and marks this step Current. The country
		/// request starts before settings and profile are awaited, so the calls overlap. Setting
		/// DrivingLicense triggers the prefill, and the country is matched by code ignoring case;
		/// an unmatched code leaves Country null.
		/// </summary>
		public override async Task InitializeAsync(INavigationParameters parameters)
		{
			if (parameters.TryGetValue("UserDocumentStatusTracker", out UserDocumentStatusTracker userDocumentStatusTracker))
			{
				UserDocumentStatusTracker = userDocumentStatusTracker;
				UserDocumentStatusTracker.DriversLicenseActionStatus = ActionStatus.Current;
			}


			var allCountriesTask = _countryService.GetAllCountries();
			var userSettings = await _userSettingsManager.GetSettings();
			var driverProfile = await _identityService.GetDriverProfile(userSettings.UserId);
			DrivingLicense = driverProfile.Data.DrivingLicense;

			var allCountries = await allCountriesTask;
			var countries = allCountries.Data;
			var userCountry = countries.AllCountries.FirstOrDefault(userCountry => string.Equals(userCountry.CountryCode, userSettings.CountryCode,
				StringComparison.OrdinalIgnoreCase));

			if (userCountry is not null)
			{
				Country = userCountry;
				CountryName.Value = Country.Name;
			}
		}

		/// <summary>
		/// Leaving by back navigation inside the flow resets the step to None, undoing the Current
		/// set in InitializeAsync; forward navigation keeps the status set by skip or submit.
		/// </summary>
		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);

			var mode = parameters.GetNavigationMode();

			if (mode == NavigationMode.Back && IsPartOfProcess)
			{
				UserDocumentStatusTracker.DriversLicenseActionStatus = ActionStatus.None;
			}
		}

		#endregion
	}
}
