/*
 * Tracks a user's progress through five verification steps: profile image, identification
 * document, driver's license, payment and extra documents. Each step has its own ActionStatus,
 * checked against a UserVerificationStatus whose flags say which steps are required. One
 * WhenAnyValue stream combines all statuses and flags into a tuple. Two projections of that stream
 * feed TotalNumberOfSteps and CurrentStep, so both update when any input changes. Both counters
 * are 0 while UserVerificationStatus is null.
 */
using System.Reactive.Linq;
using Dalberex.Common.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// Provides the <see cref="UserDocumentStatusTracker"/>
    /// </summary>
    public sealed class UserDocumentStatusTracker : ReactiveObject
    {
        #region Property Variables
        /// <summary>
        /// Backing fields for the per-step statuses. Each setter raises a change only when the
        /// value differs, and that change drives the combined stream.
        /// </summary>
        ActionStatus _profileImageActionStatus;
        ActionStatus _identificationDocumentActionStatus;
        ActionStatus _driversLicenseActionStatus;
        ActionStatus _paymentActionStatus;
        ActionStatus _extraDocumentsActionStatus;

        /// <summary>
        /// UserVerificationStatus is tested for null below, so this field may hold null. In that
        /// case both counters report 0.
        /// </summary>
        UserVerificationStatus _userVerificationStatus;
        #endregion Property Variables

        #region Properties
        public ActionStatus ProfileImageActionStatus
        {
            get => _profileImageActionStatus;
            set => this.RaiseAndSetIfChanged(ref _profileImageActionStatus, value);
        }

        public ActionStatus IdentificationDocumentActionStatus
        {
            get => _identificationDocumentActionStatus;
            set => this.RaiseAndSetIfChanged(ref _identificationDocumentActionStatus, value);
        }

        public ActionStatus DriversLicenseActionStatus
        {
            get => _driversLicenseActionStatus;
            set => this.RaiseAndSetIfChanged(ref _driversLicenseActionStatus, value);
        }

        public ActionStatus PaymentActionStatus
        {
            get => _paymentActionStatus;
            set => this.RaiseAndSetIfChanged(ref _paymentActionStatus, value);
        }

        public ActionStatus ExtraDocumentsActionStatus
        {
            get => _extraDocumentsActionStatus;
            set => this.RaiseAndSetIfChanged(ref _extraDocumentsActionStatus, value);
        }

        public UserVerificationStatus UserVerificationStatus
        {
            get => _userVerificationStatus;
            set => this.RaiseAndSetIfChanged(ref _userVerificationStatus, value);
        }

        /// <summary>
        /// Read-only outputs whose values come only from the pipelines built in the constructor.
        /// </summary>
        readonly ObservableAsPropertyHelper<int> _totalNumberOfSteps;
        public int TotalNumberOfSteps
            => _totalNumberOfSteps.Value;

        readonly ObservableAsPropertyHelper<int> _currentStep;
        public int CurrentStep
            => _currentStep.Value;
        #endregion Properties

        #region Constructors
        /// <summary>
        /// ToProperty subscribes as soon as it is called. Because WhenAnyValue emits current values
        /// on subscription, both counters have a value by the end of construction.
        /// </summary>
        public UserDocumentStatusTracker()
        {
            // Packs eleven inputs into one tuple per change: the verification status, plus a
            // status and a required flag for each of the five steps. Both counters below therefore
            // read from the same snapshot.
            var userDocumentStatusChangedChanged = this.WhenAnyValue(
                vm => vm.UserVerificationStatus,
                vm => vm.ProfileImageActionStatus, vm => vm.UserVerificationStatus.IsProfileImageRequired,
                vm => vm.IdentificationDocumentActionStatus, vm => vm.UserVerificationStatus.IsIdentificationDocumentRequired,
                vm => vm.DriversLicenseActionStatus, vm => vm.UserVerificationStatus.IsDriversLicenseRequired,
                vm => vm.PaymentActionStatus, vm => vm.UserVerificationStatus.IsPaymentRequired,
                vm => vm.ExtraDocumentsActionStatus, vm => vm.UserVerificationStatus.IsExtraDocumentsActionRequired,
                (UserVerificationStatus userVerificationStatus,
                ActionStatus profileImageActionStatus, bool isProfileImageRequired,
                ActionStatus identificationDocumentActionStatus, bool isIdentificationDocumentRequired,
                ActionStatus driversLicenseActionStatus, bool isDriversLicenseRequired,
                ActionStatus paymentActionStatus, bool isPaymentRequired,
                ActionStatus extraDocumentsActionStatus, bool isExtraDocumentsActionRequired)
                => (userVerificationStatus,
                profileImageActionStatus, isProfileImageRequired,
                identificationDocumentActionStatus, isIdentificationDocumentRequired,
                driversLicenseActionStatus, isDriversLicenseRequired,
                paymentActionStatus, isPaymentRequired,
                extraDocumentsActionStatus, isExtraDocumentsActionRequired));

            _totalNumberOfSteps = userDocumentStatusChangedChanged
                .Select(changed =>
                {
                    // Only the verification status and the five required flags matter for the
                    // total. The discards skip each step's ActionStatus.
                    var (userVerificationStatus, _,
                        isProfileImageRequired, __,
                        isIdentificationDocumentRequired, ___,
                        isDriversLicenseRequired, ____,
                        isPaymentRequired, _____,
                        isExtraDocumentsActionRequired) = changed;

                    // With no verification status, no step is known to be required, so the total
                    // is 0.
                    if (userVerificationStatus is null)
                        return 0;

                    // Adds one per required flag. For example, if only the profile image and
                    // payment are required, the total is 2, whatever the statuses.
                    var totalNumberOfSteps = 0;
                    if (isProfileImageRequired)
                        totalNumberOfSteps++;

                    if (isIdentificationDocumentRequired)
                        totalNumberOfSteps++;

                    if (isDriversLicenseRequired)
                        totalNumberOfSteps++;

                    if (isPaymentRequired)
                        totalNumberOfSteps++;

                    if (isExtraDocumentsActionRequired)
                        totalNumberOfSteps++;

                    return totalNumberOfSteps;
                })
                .ToProperty(this, vm => vm.TotalNumberOfSteps);

            // Counts the required steps that have been reached. It uses the same flags as the
            // total, so for any one snapshot it never exceeds TotalNumberOfSteps.
            _currentStep = userDocumentStatusChangedChanged
                .Select(changed =>
                {
                    var (userVerificationStatus,
                        profileImageActionStatus, isProfileImageRequired,
                        identificationDocumentActionStatus, isIdentificationDocumentRequired,
                        driversLicenseActionStatus, isDriversLicenseRequired,
                        paymentActionStatus, isPaymentRequired,
                        extraDocumentsActionStatus, isExtraDocumentsActionRequired) = changed;

                    // A null verification status gives 0 here as well, keeping this counter
                    // consistent with the total.
                    if (userVerificationStatus is null)
                        return 0;

                    var currentStep = 0;
                    // A required step counts once its status is Current, Completed or Skipped. The
                    // step in progress is included, so the count reads as the current step's
                    // position. For example, with the first three steps required, a Completed
                    // profile image, a Current identification document and a driver's license in
                    // any other status give 2.
                    if (isProfileImageRequired && (profileImageActionStatus == ActionStatus.Current || profileImageActionStatus == ActionStatus.Completed || profileImageActionStatus == ActionStatus.Skipped))
                        currentStep++;

                    if (isIdentificationDocumentRequired && (identificationDocumentActionStatus == ActionStatus.Current || identificationDocumentActionStatus == ActionStatus.Completed || identificationDocumentActionStatus == ActionStatus.Skipped))
                        currentStep++;

                    if (isDriversLicenseRequired && (driversLicenseActionStatus == ActionStatus.Current || driversLicenseActionStatus == ActionStatus.Completed || driversLicenseActionStatus == ActionStatus.Skipped))
                        currentStep++;

                    if (isPaymentRequired && (paymentActionStatus == ActionStatus.Current || paymentActionStatus == ActionStatus.Completed || paymentActionStatus == ActionStatus.Skipped))
                        currentStep++;

                    // A step that is not required never counts, whatever its status. For example,
                    // a Completed extra-documents step adds nothing while its flag is false.
                    if (isExtraDocumentsActionRequired && (extraDocumentsActionStatus == ActionStatus.Current || extraDocumentsActionStatus == ActionStatus.Completed || extraDocumentsActionStatus == ActionStatus.Skipped))
                        currentStep++;

                    return currentStep;
                })
                .ToProperty(this, vm => vm.CurrentStep);
        }
        #endregion Constructors
    }
}
