/*
 * Runs a page where the user picks a preferred payment method. Cash needs a photographed
 * supporting document, and credit needs at least one saved card. InitializeAsync loads the user
 * settings, the driver's criminal record and the payment methods into reactive properties.
 * Pipelines built in the constructor then derive the foreigner flag, editability, the button text,
 * the card list, the displayed image and a default cash or credit selection. When a
 * UserDocumentStatusTracker is passed in, the page acts as a registration step: it records its
 * outcome on that tracker before moving to the thank-you page, instead of going back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Abstractions.Base.Reactive;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Converters;
using Dalberex.Common.Enums;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Services.Identity;
using Dalberex.Common.Settings;
using Dalberex.Modules.Payment;
using EnumsNET;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Segment;
using Xamarin.Forms;
using Dalberex.Modules.Payment.Services;
using Xamarin.Forms.PancakeView;
using DictionaryExtensions = Core.FE.XAM.Extensions.DictionaryExtensions;
using Image = Core.FE.XAM.Models.Image;
using AppResource = Core.FE.XAM.Resources.AppResource;
using CommonResource = Dalberex.Common.Resources.AppResource;
using ModuleResource = Dalberex.Modules.Payment.Resources.AppResource;

namespace Dalberex.Modules.Payment.ViewModels
{
    /// <summary>
    /// Builds on ReactivePageViewModel's Disposal, Exceptions and NoCommandsIsExecuting members,
    /// which every pipeline and command below relies on.
    /// </summary>
    public sealed class PreferredPaymentMethodPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Shows the confirmation alerts for skipping and for removing a card, and the success
        /// messages after a card change.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Opens the credit card choice popup, whose bool? result picks one of three branches in
        /// ExecuteAddNewCreditCardCommand.
        /// </summary>
        private readonly IPopUpService _popUpService;
        /// <summary>
        /// Read in InitializeAsync, in Skip and in Submit. After a cash submission it also writes
        /// the updated profile back through UpdateProfile.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// Takes the document photo and deletes uploaded document images from the preview's retake
        /// and delete actions.
        /// </summary>
        private readonly IMediaHelper _mediaHelper;
        /// <summary>
        /// Fetches the payment methods, deletes cards and records credit card as the preferred
        /// method.
        /// </summary>
        private readonly ICreditCardService _creditCardServices;
        /// <summary>
        /// Used only on a cash submission, to send the supporting document's image code.
        /// </summary>
        private readonly IPaymentService _paymentService;
        /// <summary>
        /// Supplies the driver profile whose criminal record feeds most of the derived properties.
        /// </summary>
        private readonly IIdentityService _identityService;
        /// <summary>
        /// Also handles errors from the refresh in OnNavigatedTo, which runs outside any command
        /// and so outside the Exceptions stream.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;

        /// <summary>
        /// This property represents the authenticated user settings, the user name, Id, etc.
        /// </summary>
        [Reactive]
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// This property represents the user's document status tracker.
        /// </summary>
        [Reactive]
        public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; }

        /// <summary>
        /// This property represents the authenticated user payment methods, cash, containing credit cards, etc.
        /// </summary>
        [Reactive]
        public MyPaymentMethods UserPaymentMethods { get; set; }

        /// <summary>
        /// This property represent the user's criminal record.
        /// </summary>
        [Reactive]
        public CriminalRecord CriminalRecord { get; set; }

        /// <summary>
        /// This property represents the supporting document image on the device disk.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskSupportingDocumentImage { get; set; }

        /// <summary>
        /// This property represents the supporting document image.
        /// </summary>
        [Reactive]
        public Image CurrentSupportingDocumentImage { get; set; }

        /// <summary>
        /// This property represents the supporting document image path.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SupportingDocumentImagePath { get; set; }

        /// <summary>
        /// This property represents the supporting document image source.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource SupportingDocumentImage { get; }

        /// <summary>
        /// This property represents the validation command to apply "required" validation to <see cref="SupportingDocumentImagePath"/>.
        /// </summary>
        public DelegateCommand ValidateSupportingDocumentRequiredCommand => new RequiredValidationCommand<string>(SupportingDocumentImagePath, AppResource.image);

        /// <summary>
        /// This property represents whether the selected payment method is cash or not.
        /// </summary>
        [Reactive]
        public bool IsCashSelected { get; set; }

        /// <summary>
        /// This property represents whether the selected payment method is credit or not.
        /// </summary>
        [Reactive]
        public bool IsCreditSelected { get; set; }

        /// <summary>
        /// This property represents whether the authenticated user is a foreigner or not.
        /// </summary>
        [ObservableAsProperty]
        public bool IsForeigner { get; }

        /// <summary>
        /// This property represents whether the authenticated user is allowed to edit his criminal record or not, as a rejected user won't be allowed to submit a new criminal from.
        /// </summary>
        [ObservableAsProperty]
        public bool IsUserAllowedToEdit { get; }

        /// <summary>
        /// This property represents whether the page is part of the process of driver registration or self-editing.
        /// </summary>
        [ObservableAsProperty]
        public bool IsPartOfProcess { get; }

        /// <summary>
        /// This property represents whether the authenticated user verification has failed or not.
        /// </summary>
        [ObservableAsProperty]
        public bool HasReason { get; }

        /// <summary>
        ///  This property represents whether the authenticated user has a reviewer comment or not, as a rejected user won't be allowed to submit a new criminal from.
        /// </summary>
        [ObservableAsProperty]
        public bool HasComment { get; }

        /// <summary>
        /// This property represents the save button text: Save & Continue or Submit.
        /// </summary>
        [ObservableAsProperty]
        public string SaveButtonText { get; }

        /// <summary>
        /// This property represents the set of available credit cards.
        /// </summary>
        [ObservableAsProperty]
        public List<SelectableChoice<BaseLookup>> CreditCards { get; }
        /// <summary>
        /// Each command is assigned once in the constructor, along with its can-execute observable.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SkipCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SelectCashCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SelectCardCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GoToSupportingDocumentsExamplesCommand { get; set; }
        public ReactiveCommand<Unit, Unit> CaptureSupportedDocumentsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> AddNewCreditCardCommand { get; set; }
        /// <summary>
        /// Receives the BaseLookup of the chosen card; its Code identifies the card to the delete
        /// call.
        /// </summary>
        public ReactiveCommand<BaseLookup, Unit> RemoveCreditCardCommand { get; set; }
        /// <summary>
        /// Not part of the non-parallel registration below, but its can-execute still combines
        /// NoCommandsIsExecuting.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SubmitCommand { get; set; }

        /// <summary>
        /// Only stores dependencies and wires pipelines; no data is loaded until InitializeAsync
        /// runs.
        /// </summary>
        public PreferredPaymentMethodPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPageDialogService pageDialogService, IPopUpService popUpService, IUserSettingsManager userSettingsManager, IMediaHelper mediaHelper, ICreditCardService creditCardService, IPaymentService paymentService, IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _popUpService = popUpService;
            _mediaHelper = mediaHelper;
            _userSettingsManager = userSettingsManager;
            _creditCardServices = creditCardService;
            _paymentService = paymentService;
            _identityService = identityService;
            _exceptionHandler = exceptionHandler;

            // Must be created before the image-path subscription and the submit can-execute
            // pipeline, because both dereference it.
            SupportingDocumentImagePath = new ValidatableObject<string>();

            // Emits a tuple whenever either image property changes, starting with an initial
            // (null, null). Both image pipelines below read it, the local file as Item1 and the
            // stored image as Item2.
            var onDiskSupportingDocumentImageChanged = this.WhenAnyValue(vm => vm.OnDiskSupportingDocumentImage, vm => vm.CurrentSupportingDocumentImage);

            var userSettingsChanged = this.WhenAnyValue(vm => vm.UserSettings);

            var criminalRecordChanged = this.WhenAnyValue(vm => vm.CriminalRecord);

            var userPaymentMethodsChanged = this.WhenAnyValue(vm => vm.UserPaymentMethods);

            // Registration mode needs both a tracker and a non-null UserVerificationStatus on it.
            // With no tracker passed, this stays false and the page behaves as profile editing.
            this.WhenAnyValue(vm => vm.UserDocumentStatusTracker, vm => vm.UserDocumentStatusTracker.UserVerificationStatus, (userDocumentStatusTracker, userVerificationStatus) => userDocumentStatusTracker != null && userVerificationStatus != null).ToPropertyEx(this, vm => vm.IsPartOfProcess).DisposeWith(Disposal);

            // A country code containing "eg" in any letter case gives false, and any other
            // non-null code gives true. Null settings or a null code fall back to true before the
            // negation, so they give false.
            userSettingsChanged.Select(userSettings => !(userSettings?.CountryCode?.ToLower().Contains("eg", StringComparison.InvariantCultureIgnoreCase) ?? true)).ToPropertyEx(this, vm => vm.IsForeigner);

            // Reused by the default-selection pipeline and by the cash command's can-execute.
            var isForeigner = this.WhenAnyValue(vm => vm.IsForeigner);

            // True only for a Rejected record with a non-blank RejectionReason. A null record
            // compares unequal to Rejected, so it gives false.
            criminalRecordChanged.Select(criminalRecord => criminalRecord?.VerificationStatus == (int) VerificationStatus.Rejected && !string.IsNullOrWhiteSpace(criminalRecord.RejectionReason)).ToPropertyEx(this, vm => vm.HasReason).DisposeWith(Disposal);

            // Same rule as HasReason, but checks RejectionComment instead.
            criminalRecordChanged.Select(criminalRecord => criminalRecord?.VerificationStatus == (int) VerificationStatus.Rejected && !string.IsNullOrWhiteSpace(criminalRecord.RejectionComment)).ToPropertyEx(this, vm => vm.HasComment).DisposeWith(Disposal);

            // A null record counts as NotSubmitted, so it is editable. Only NotSubmitted, Rejected
            // and Expired allow editing; every other status, including unlisted values, locks the
            // form.
            criminalRecordChanged.Select(criminalRecord => (criminalRecord?.VerificationStatus ?? (int) VerificationStatus.NotSubmitted) switch
                                         {
                                             (int) VerificationStatus.NotSubmitted => true,

                                             (int) VerificationStatus.Submitted => false,

                                             (int) VerificationStatus.Resubmitted => false,

                                             (int) VerificationStatus.Rejected => true,

                                             (int) VerificationStatus.Expired => true,

                                             (int) VerificationStatus.Verified => false,

                                             _ => false
                                         })
                                   .ToPropertyEx(this, vm => vm.IsUserAllowedToEdit)
                                   .DisposeWith(Disposal);


            // Builds the effective document status. The criminal record's integer status wins when
            // a record exists; otherwise the settings' SupportingDocumentStatus is used, or
            // NotSubmitted when settings are null too. Both WhenAnyValue sources emit their
            // initial values at once, so CombineLatest produces a value immediately.
            var supportingDocumentStatusUpdated = userSettingsChanged.CombineLatest(criminalRecordChanged)
                                                                     .Select(changed =>
                                                                                 {
                                                                                     (var userSettings, var criminalRecord) = changed;

                                                                                     return criminalRecord == null ? userSettings?.SupportingDocumentStatus ?? VerificationStatus.NotSubmitted : (VerificationStatus) criminalRecord.VerificationStatus;
                                                                                 });

            // Recomputed when either the registration flag or the effective document status
            // changes.
            this.WhenAnyValue(vm => vm.IsPartOfProcess)
                .CombineLatest(supportingDocumentStatusUpdated)
                .Select(changed =>
                        {
                            (var isPartOfProcess, var supportingDocumentStatus) = changed;

                            // In registration mode the label is "save and continue" regardless of
                            // document status.
                            if (isPartOfProcess)
                                return CommonResource.saveAndContinue;

                            // Only Rejected and Expired switch to the resubmit label; every other
                            // status, including unlisted ones, shows submit.
                            return supportingDocumentStatus switch
                                   {
                                       VerificationStatus.Submitted => CommonResource.submit,

                                       VerificationStatus.NotSubmitted => CommonResource.submit,

                                       VerificationStatus.Resubmitted => CommonResource.submit,

                                       VerificationStatus.Rejected => CommonResource.reSubmit,

                                       VerificationStatus.Expired => CommonResource.reSubmit,

                                       VerificationStatus.Verified => CommonResource.submit,

                                       _ => CommonResource.submit
                                   };
                        })
                .ToPropertyEx(this, vm => vm.SaveButtonText)
                .DisposeWith(Disposal);


            // Rebuilds the selectable card list on every payment-method change. The initial value
            // and both early returns are empty lists, so consumers such as the submit check never
            // see null.
            userPaymentMethodsChanged.Select(userPaymentMethods =>
                                             {
                                                 // Null settings, null Cards or a null inner list all
                                                 // produce an empty list instead of an exception.
                                                 if (userPaymentMethods?.Cards?.Cards == null)
                                                 {
                                                     return new List<SelectableChoice<BaseLookup>>();
                                                 }

                                                 // Marks the matching card as selected in the list.
                                                 var selectedCreditCardCode = userPaymentMethods.Cards.PreferredCardCode;

                                                 // Deleted cards are dropped. For example, cards A
                                                 // (deleted), B and C with preferred code C yield two
                                                 // choices: B unselected and C selected.
                                                 var successfulCreditCards = userPaymentMethods.Cards.Cards.Where(card => !card.IsDeleted)
                                                                                               .ToArray();

                                                 if (!successfulCreditCards.Any())
                                                 {
                                                     return new List<SelectableChoice<BaseLookup>>();
                                                 }

                                                 // The display text is the last four digits and the
                                                 // lookup code is the card code. The selection match
                                                 // is ordinal, so a code differing only in letter
                                                 // case stays unselected.
                                                 return successfulCreditCards.Select(card => new SelectableChoice<BaseLookup>
                                                                             {
                                                                                 Data = new BaseLookup(card.LastFourDigits, card.Code),
                                                                                 IsSelected = string.Equals(card.Code, selectedCreditCardCode, StringComparison.Ordinal)
                                                                             })
                                                                             .ToList();
                                             })
                                       .ToPropertyEx(this, vm => vm.CreditCards, new List<SelectableChoice<BaseLookup>>());

            // Chooses what the page shows. A freshly captured local file wins over the stored
            // image, and GetStream is passed as a method so the stream opens only when the image
            // loads.
            onDiskSupportingDocumentImageChanged.Select(tuple =>
                                                        {
                                                            if (tuple.Item1 != null)
                                                            {
                                                                return ImageSource.FromStream(tuple.Item1.GetStream);
                                                            }

                                                            if (tuple.Item2 != null)
                                                            {
                                                                // A stored image is resolved through ImageManager at
                                                                // original size.
                                                                return ImageManager.GetImageSource(tuple.Item2, null, ImageSize.Original);
                                                            }

                                                            // With neither source, no image is shown, and the
                                                            // capture command then goes straight to the camera.
                                                            return null;
                                                        })
                                  .ToPropertyEx(this, vm => vm.SupportingDocumentImage)
                                  .DisposeWith(Disposal);

            // Produces the value checked by the required validation. For a stored image it is the
            // ImageCode, or the Url when the code is blank, or null when both are blank; otherwise
            // it is the local file's path, or null.
            onDiskSupportingDocumentImageChanged.Select(tuple =>
                                                        {
                                                            if (tuple.Item2 != null)
                                                            {
                                                                if (string.IsNullOrWhiteSpace(tuple.Item2.ImageCode))
                                                                {
                                                                    if (string.IsNullOrWhiteSpace(tuple.Item2.Url))
                                                                    {
                                                                        return null;
                                                                    }

                                                                    return tuple.Item2.Url;
                                                                }

                                                                return tuple.Item2.ImageCode;
                                                            }

                                                            return tuple.Item1?.Path;
                                                        })
                                  .Subscribe(s => SupportingDocumentImagePath.Value = s)
                                  .DisposeWith(Disposal);

            // Picks a default payment method once the data is present. It runs again whenever the
            // foreigner flag, the payment methods or the criminal record changes.
            isForeigner.CombineLatest(userPaymentMethodsChanged, criminalRecordChanged)
                                 .Subscribe(changed =>
                                            {
                                                (var isForeigner, var userPaymentMethods, var criminalRecord) = changed;

                                                // Until both payment methods and a criminal record
                                                // exist, both flags are cleared, which also disables
                                                // submit.
                                                if (userPaymentMethods == null || criminalRecord == null)
                                                {
                                                    IsCashSelected  = false;
                                                    IsCreditSelected = false;

                                                    return;
                                                }

                                                // Once either flag is set, by this pipeline or by a
                                                // select command, later emissions keep it. For
                                                // example, a card-list refresh after returning to
                                                // the page does not override the user's choice.
                                                if (IsCashSelected || IsCreditSelected)
                                                {
                                                    return;
                                                }

                                                // For non-foreigners only a CreditCard preference
                                                // selects credit. Unknown, FawryPOS, Cash and any
                                                // other value select cash.
                                                if (!isForeigner)
                                                {
                                                    switch (userPaymentMethods.PreferredPaymentMethod)
                                                    {
                                                        case Common.Enums.Payment.PaymentMethods.Unknown:

                                                            IsCashSelected  = true;
                                                            IsCreditSelected = false;
                                                            break;

                                                        case Common.Enums.Payment.PaymentMethods.FawryPOS:

                                                            IsCashSelected  = true;
                                                            IsCreditSelected = false;
                                                            break;

                                                        case Common.Enums.Payment.PaymentMethods.CreditCard:

                                                            IsCashSelected  = false;
                                                            IsCreditSelected = true;
                                                            break;

                                                        case Common.Enums.Payment.PaymentMethods.Cash:

                                                            IsCashSelected  = true;
                                                            IsCreditSelected = false;
                                                            break;

                                                        default:

                                                            IsCashSelected  = true;
                                                            IsCreditSelected = false;
                                                            break;
                                                    }

                                                    // Loads the record's existing front image as the
                                                    // current document, which feeds the displayed image
                                                    // and the validated path. This happens only on this
                                                    // non-foreign branch.
                                                    CurrentSupportingDocumentImage = criminalRecord.FrontImage;
                                                }
                                                else
                                                {
                                                    // Foreigners are always put on credit, which matches
                                                    // the cash command being disabled for them.
                                                    IsCashSelected  = false;
                                                    IsCreditSelected = true;
                                                }
                                            })
                                 .DisposeWith(Disposal);

            // Every command below passes this stream, so their failures all go to the exception
            // handler.
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            // Skipping is offered only in registration mode and only while nothing else is
            // running.
            var skipCommandCanExecute = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.IsPartOfProcess))
                                                             .Select(ReactiveHelpers.CanExecuteCombiner);

            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand,
                                                                skipCommandCanExecute,
                                                                Exceptions);

            // Cash cannot be chosen by foreigners, mirroring the forced credit selection above.
            var selectCashCommandCanExecute = NoCommandsIsExecuting.CombineLatest(isForeigner.Select(isForeigner => !isForeigner))
                                                                   .Select(ReactiveHelpers.CanExecuteCombiner);

            SelectCashCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSelectCashCommand,
                                                                      selectCashCommandCanExecute,
                                                                      Exceptions);

            // Card selection is blocked only while another command is running.
            SelectCardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSelectCardCommand,
                                                                      NoCommandsIsExecuting,
                                                                      Exceptions);


            // Only opens the examples page, so it is gated just by NoCommandsIsExecuting.
            GoToSupportingDocumentsExamplesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToSupportingDocumentsExamplesCommand,
                                                                                           NoCommandsIsExecuting,
                                                                                           Exceptions);

            // Capturing is allowed only when the effective document status is NotSubmitted,
            // Rejected or Expired. A Submitted, Resubmitted or Verified document cannot be
            // replaced.
            var captureSupportedDocumentsCommandCanExecute = NoCommandsIsExecuting.CombineLatest(supportingDocumentStatusUpdated.Select(verificationStatus => verificationStatus == VerificationStatus.NotSubmitted ||
                                                                                                                                                    verificationStatus == VerificationStatus.Rejected ||
                                                                                                                                                    verificationStatus == VerificationStatus.Expired))
                                                                                  .Select(ReactiveHelpers.CanExecuteCombiner);

            CaptureSupportedDocumentsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureSupportedDocumentsCommand,
                                                                                     captureSupportedDocumentsCommandCanExecute,
                                                                                     Exceptions);

            // Gated only by NoCommandsIsExecuting. ExecuteSelectCardCommand can also run it
            // directly when no card qualifies.
            AddNewCreditCardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAddNewCreditCardCommand,
                                                                            NoCommandsIsExecuting,
                                                                            Exceptions);

            // Uses the generic overload so the card passed as the command parameter reaches the
            // handler.
            RemoveCreditCardCommand = ReactiveHelpers.CreateCommandFromTask<BaseLookup>(ExecuteRemoveCreditCardCommand,
                                                                                        NoCommandsIsExecuting,
                                                                                        Exceptions);

            // Recomputed whenever the selection, the validated image path or the card list
            // changes. The path value is unused inside, but its change still triggers
            // re-evaluation.
            var submitCommandCanExecute = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.IsCashSelected,
                                                                                                vm => vm.IsCreditSelected,
                                                                                                vm => vm.SupportingDocumentImagePath.Value,
                                                                                                vm => vm.CreditCards)
                                                                                  .Select(changed =>
                                                                                          {
                                                                                              (bool isCashSelected, bool isCreditSelected, _, List<SelectableChoice<BaseLookup>> creditCards) = changed;

                                                                                              // Cash runs the required-validation command on the
                                                                                              // image path. When Validate then returns false, for
                                                                                              // example because there is no image, submit stays
                                                                                              // disabled.
                                                                                              if (isCashSelected)
                                                                                              {
                                                                                                  ValidateSupportingDocumentRequiredCommand.TryExecuteCommand();
                                                                                                  if (!SupportingDocumentImagePath.Validate())
                                                                                                  {
                                                                                                      return false;
                                                                                                  }
                                                                                              }
                                                                                              else if (isCreditSelected)
                                                                                              {
                                                                                                  // Credit needs at least one non-deleted card. The
                                                                                                  // list is never null thanks to the initial default
                                                                                                  // and the empty-list branches.
                                                                                                  if (creditCards.Count == 0)
                                                                                                  {
                                                                                                      return false;
                                                                                                  }
                                                                                              }
                                                                                              else
                                                                                              {
                                                                                                  // With neither flag set, such as before the data
                                                                                                  // loads, submit stays disabled.
                                                                                                  return false;
                                                                                              }

                                                                                              return true;
                                                                                          }))
                                                   .Select(ReactiveHelpers.CanExecuteCombiner);


            // Its can-execute combines the idle state with the per-method checks above.
            SubmitCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitCommand,
                                                                  submitCommandCanExecute,
                                                                  Exceptions);

            // Make it busy if other command is running and telling the user's not to click on anything until it finish running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Lists the IsExecuting streams of the commands that must not overlap one another.
            RegisterNonParallelCommands(SkipCommand.IsExecuting,
                                        SelectCashCommand.IsExecuting,
                                        SelectCardCommand.IsExecuting,
                                        GoToSupportingDocumentsExamplesCommand.IsExecuting,
                                        CaptureSupportedDocumentsCommand.IsExecuting,
                                        AddNewCreditCardCommand.IsExecuting,
                                        RemoveCreditCardCommand.IsExecuting);
        }

        #region Event Handlers

        /// <summary>
        /// Loads the user settings, the criminal record and the payment methods of the authenticated user.
        /// </summary>
        /// <returns>The awaited task.</returns>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // A tracker in the parameters switches the page into registration mode and marks the
            // payment step as the current one.
            if (parameters.TryGetValue("UserDocumentStatusTracker", out UserDocumentStatusTracker userDocumentStatusTracker))
            {
                UserDocumentStatusTracker                    = userDocumentStatusTracker;
                UserDocumentStatusTracker.PaymentActionStatus = ActionStatus.Current;
            }

            // Settings load first because the profile request needs their UserId.
            UserSettings = await _userSettingsManager.GetSettings();

            var driverProfileResponse = await _identityService.GetDriverProfile(UserSettings.UserId);
            // Setting the record drives editability, the effective status and, once payment
            // methods arrive, the default selection.
            CriminalRecord = driverProfileResponse.Data.CriminalRecord;

            // Loaded last. The default selection waits until both this and the criminal record are
            // non-null.
            await GetMyPaymentMethods();
        }

        /// <summary>
        /// This method will execute whenever the page is shown to the user. See PageBehavior.
        /// </summary>
        /// <param name="parameters">Any parameters passed from the previous page.</param>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Calls the base handler first, then decides whether the card list needs a refresh.
            base.OnNavigatedTo(parameters);

            // Back mode means returning from a page opened from here, such as card entry, so the
            // card list is re-fetched. The selection guard keeps the user's choice.
            var isFromAddNewCompany = parameters.GetNavigationMode() == NavigationMode.Back;

            if (isFromAddNewCompany)
            {
                try
                {
                    await GetMyPaymentMethods();
                }
                catch (Exception exception)
                {
                    // This method is async void, so an exception here would otherwise escape
                    // unhandled; it is passed to the handler instead.
                    _exceptionHandler.Handle(exception);
                }
            }
        }

        /// <summary>
        /// This method will execute whenever the user navigates away from the page. See PageBehavior.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Calls the base handler before checking how the page is being left.
            base.OnNavigatedFrom(parameters);

            // Leaving by going back during registration resets the payment step to None, undoing
            // the Current status set in InitializeAsync.
            var isFromAddNewCompany = parameters.GetNavigationMode() == NavigationMode.Back;

            if (isFromAddNewCompany && IsPartOfProcess)
            {
                UserDocumentStatusTracker.PaymentActionStatus = ActionStatus.None;
            }
        }

        #endregion Event Handlers

        #region Command Handlers

        /// <summary>
        /// This method handles the skip command.
        /// </summary>
        private async Task ExecuteSkipCommand()
        {
            // Returns true when the user presses OK, which confirms skipping; Back keeps the user
            // on the page.
            var isToSkip = await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex, ModuleResource.laterErrorMessage, AppResource.ok, ModuleResource.back);
            if (isToSkip)
            {
                // Re-reads the settings to get the sanitized Segment id for the tracking event.
                var selfDrivenUserSettings = await _userSettingsManager.GetSettings();

                // Sends a "Skip Preferred Payment Method" event to Segment under the sanitized
                // user id.
                Analytics.Client.Track(selfDrivenUserSettings.GetSanitizedUserSettingsSegmentId(), "Skip Preferred Payment Method", Settings.SegmentContext);

                // Set the payment action status as suspended.
                UserDocumentStatusTracker.PaymentActionStatus = ActionStatus.Skipped;

                // Navigate to thank you page.
                await NavigationService.NavigateAsync("Identity_VerificationThankYou", new NavigationParameters
                                                                                       {
                                                                                           {
                                                                                               "UserDocumentStatusTracker", UserDocumentStatusTracker
                                                                                           }
                                                                                       });
            }
        }

        /// <summary>
        /// Clears credit before setting cash, so both flags are never true at the same time.
        /// </summary>
        private Task ExecuteSelectCashCommand()
        {
            IsCreditSelected = false;

            IsCashSelected = true;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the flags in the reverse order of the cash command, for the same reason.
        /// </summary>
        private async Task ExecuteSelectCardCommand()
        {
            IsCashSelected = false;

            IsCreditSelected = true;

            // All returns true on an empty list, so with no cards the add-card flow opens at once.
            // It also does so when every card code equals the CreditCard enum's string form.
            if (CreditCards.All(card => card.Data.Code == Common.Enums.Payment.PaymentMethods.CreditCard.AsString()))
            {
                await AddNewCreditCardCommand.Execute();
            }
        }

        /// <summary>
        /// Opens the page of document examples and nothing more.
        /// </summary>
        private async Task ExecuteGoToSupportingDocumentsExamplesCommand()
        {
            await NavigationService.NavigateAsync("Payment_SupportingDocumentsExamplesPopupViewModel");
        }

        /// <summary>
        /// Builds an editable preview of the current document with retake and delete actions that
        /// write back into this view model.
        /// </summary>
        private async Task ExecuteCaptureSupportedDocumentsCommand()
        {
            // Passes both the displayed source and the local file, so the preview has the image
            // and its stream.
            var imagePreview = new ImagePreview
                               {
                                   Image       = SupportingDocumentImage,
                                   Stream      = OnDiskSupportingDocumentImage,
                                   EnableEdit  = true,
                                   EnableDownload = true,
                                   CanDelete = true
                               };

            // Takes a photo stored under the supporting-document container. A cancelled capture
            // returns null and leaves the current image unchanged. Otherwise both image properties
            // are replaced, and the new source is pushed to the open preview and returned.
            imagePreview.RetakeAction = async () =>
                                        {
                                            var mediaFile = await _mediaHelper.TakePhotoAsync("SupportedDocument", AzureCloudStorageContainer.SupportedDocument);
                                            if (mediaFile?.MediaFile == null)
                                                return null;

                                            OnDiskSupportingDocumentImage  = mediaFile.MediaFile;
                                            CurrentSupportingDocumentImage = mediaFile.Image;

                                            imagePreview.Image = SupportingDocumentImage;

                                            return SupportingDocumentImage;
                                        };

            // Removes an uploaded image from storage only when it has a code, then clears both
            // sources. The path then becomes null, submit is disabled for cash, and the next
            // capture goes straight to the camera.
            imagePreview.DeleteAction = () =>
                                        {
                                            if (!string.IsNullOrWhiteSpace(CurrentSupportingDocumentImage?.ImageCode))
                                            {
                                                _mediaHelper.DeleteImageAsync(CurrentSupportingDocumentImage.ImageCode, AzureCloudStorageContainer.SupportedDocument);
                                            }

                                            OnDiskSupportingDocumentImage = null;

                                            CurrentSupportingDocumentImage = null;

                                            imagePreview.Image = SupportingDocumentImage;
                                        };
            
            // With no image yet, the camera opens directly and the preview page is skipped.
            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                // An existing image opens the preview page with the configured actions.
                await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
                                                                                 {
                                                                                     {
                                                                                         "ImagePreview", imagePreview
                                                                                     }
                                                                                 });
            }
        }

        /// <summary>
        /// Public so callers can refresh. Assigning UserPaymentMethods rebuilds CreditCards and
        /// feeds the default-selection pipeline.
        /// </summary>
        public async Task GetMyPaymentMethods()
        {
            var myPaymentMethodsResponse = await _creditCardServices.GetMyPaymentMethods();

            UserPaymentMethods = myPaymentMethodsResponse.Data;
        }

        private async Task ExecuteAddNewCreditCardCommand()
        {
            // The popup result has three outcomes. Null (dismissed) does nothing, false opens card
            // entry, and true records credit card as the preferred method without a specific card.
            var addNewCreditCardMethod = await _popUpService.ShowResultPopUpAsync<bool?>("Payment_CreditCardChoicePopUp");

            if (addNewCreditCardMethod.HasValue)
            {
                if (!addNewCreditCardMethod.Value)
                {
                    await NavigationService.NavigateAsync("Identity_CreditCardMethod");
                }
                else
                {
                    // The card argument is null, so only the method type is recorded.
                    await _creditCardServices.UpdateUserPaymentMethod(Common.Enums.Payment.PaymentMethods.CreditCard, null);

                    // Check if it's a process of registration or a profile editing.
                    if (IsPartOfProcess)
                    {
                        // In registration mode the flow continues to the thank-you page, passing
                        // the tracker along.
                        await NavigationService.NavigateAsync("Identity_VerificationThankYou", new NavigationParameters
                                                                                               {
                                                                                                   {
                                                                                                       "UserDocumentStatusTracker", UserDocumentStatusTracker
                                                                                                   }
                                                                                               });
                    }
                    else
                    {
                        // In profile editing the user sees a confirmation and then returns to the
                        // previous page.
                        await _pageDialogService.DisplayAlertAsync(null, ModuleResource.changedPaymentMethodsSuccessfully, AppResource.ok);

                        await NavigationService.GoBackAsync();
                    }
                }
            }
        }

        private async Task ExecuteRemoveCreditCardCommand(BaseLookup removedCreditCard)
        {
            // Returns true only when the user chooses remove.
            var isToRemove = await _pageDialogService.DisplayAlertAsync(null, ModuleResource.confirmDeleteCreditCard, ModuleResource.remove, ModuleResource.cancel);
            if (isToRemove)
            {
                // Deletes by code, confirms, then re-fetches, so the card list and submit
                // availability reflect the removal.
                await _creditCardServices.DeleteCreditCard(removedCreditCard.Code);

                await _pageDialogService.DisplayAlertAsync(null, ModuleResource.deletedCreditCardSuccessfully, AppResource.ok);

                await GetMyPaymentMethods();
            }
        }

        /// <summary>
        /// Can-execute has already required a document for cash or a card for credit, so each
        /// branch only acts on the chosen method.
        /// </summary>
        private async Task ExecuteSubmitCommand()
        {
            if (IsCashSelected)
            {
                // Sends the stored image's code, which is set by a capture or by the criminal
                // record's front image.
                await _paymentService.UpdateCriminalRecord(CurrentSupportingDocumentImage.ImageCode);

                // Marks the document as submitted and unverified locally, then saves the profile
                // with those values.
                var userSettings = await _userSettingsManager.GetSettings();
                userSettings.IsSupportingDocumentSubmitted = true;
                userSettings.IsSupportingDocumentVerified = false;
                userSettings.SupportingDocumentStatus = VerificationStatus.Submitted;

                await _userSettingsManager.UpdateProfile(userSettings);

                // Sends a "Criminal Record Submitted" event to Segment with the flattened user
                // data properties.
                Analytics.Client.Track(userSettings.GetSanitizedUserSettingsSegmentId(), "Criminal Record Submitted", ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings)
                                                                                                                                 .Flatten(), Settings.SegmentContext);

                // Check if it's a process of registration or a profile editing.
                if (!IsPartOfProcess)
                {
                    // In profile editing a cash submission simply returns to the previous page.
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // The step is marked Completed before the tracker is handed to the thank-you
                    // page.
                    UserDocumentStatusTracker.PaymentActionStatus = ActionStatus.Completed;

                    await NavigationService.NavigateAsync("Identity_VerificationThankYou", new NavigationParameters
                                                                                           {
                                                                                               {
                                                                                                   "UserDocumentStatusTracker", UserDocumentStatusTracker
                                                                                               }
                                                                                           });
                }
            }
            else if (IsCreditSelected)
            {
                // Check if it's a process of registration or a profile editing.
                if (!IsPartOfProcess)
                {
                    // In profile editing, credit leads to the payment-method management page.
                    await NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods");
                }
                else
                {
                    // Same completion marking as the cash branch before the tracker is passed on.
                    UserDocumentStatusTracker.PaymentActionStatus = ActionStatus.Completed;

                    await NavigationService.NavigateAsync("Identity_VerificationThankYou", new NavigationParameters
                                                                                           {
                                                                                               {
                                                                                                   "UserDocumentStatusTracker", UserDocumentStatusTracker
                                                                                               }
                                                                                           });
                }
            }
        }

        #endregion Command Handlers
    }
}
