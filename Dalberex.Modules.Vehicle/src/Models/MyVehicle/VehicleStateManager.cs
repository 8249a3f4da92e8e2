/*
 * Derives the display state of one vehicle card from three document verification statuses and a
 * few publishing flags, for data binding. Each input setter and each command setter calls
 * AllCalculatedPropertiesChanged when its value changes. That method raises notifications for the
 * read-only derived properties and then SetButtonState recomputes the stored button text, command
 * and emphasis. TagText, CarStateText and SetButtonState test the same groups in the same order:
 * fully ready, then any document not submitted, rejected, expired, pending review, then a
 * fallback. The ready test in the two texts also requires IsPublished, while the button's ready
 * test does not. When IsAlredorOptional is true, the Alredor status drops out of every test.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Dalberex.Common.Enums;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.Models.MyVehicle
{
    /// <summary>
    /// Callers set the status inputs, the flags and the five action commands, then bind to the
    /// derived outputs; nothing here calls back into the data source.
    /// </summary>
    public sealed class VehicleStateManager : BindableBase
    {
        #region Properties

        #region Input Properties

        /// <summary>
        /// License uses its own LicenseVerification enum, whose not-yet-submitted value is
        /// NotVerified, while Alredor and insurance use NotSubmitted; every branch below tests
        /// those names accordingly.
        /// </summary>
        private LicenseVerification _licenseVerification;
        public LicenseVerification LicenseVerification
        {
            get => _licenseVerification;
            // SetProperty runs the callback only when the value differs from the stored one, so
            // assigning the same status again raises no derived notifications and leaves the
            // button state untouched.
            set => SetProperty(ref _licenseVerification, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Has no effect on any derived value while IsAlredorOptional is true.
        /// </summary>
        private VerificationStatus _alredorInspection;
        public VerificationStatus AlredorInspection
        {
            get => _alredorInspection;
            set => SetProperty(ref _alredorInspection, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Insurance has its own InsuranceVerification enum, compared by the same member names as
        /// the Alredor status.
        /// </summary>
        private InsuranceVerification _insuranceVerification;
        public InsuranceVerification InsuranceVerification
        {
            get => _insuranceVerification;
            set => SetProperty(ref _insuranceVerification, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Needed together with all three documents for IsCarReady, and it also chooses between the
        /// two fallback messages in CarStateText.
        /// </summary>
        private bool _isTripPreferencesSubmitted;
        public bool IsTripPreferencesSubmitted
        {
            get => _isTripPreferencesSubmitted;
            set => SetProperty(ref _isTripPreferencesSubmitted, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// When true, every test below skips the Alredor status, so Rejected, Expired or
        /// NotSubmitted on it neither block readiness nor appear in any list of documents.
        /// </summary>
        private bool _isAlredorOptional;
        public bool IsAlredorOptional
        {
            get => _isAlredorOptional;
            set => SetProperty(ref _isAlredorOptional, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Only read once documents are verified; none of the not-submitted, rejected, expired or
        /// pending branches look at it.
        /// </summary>
        private bool _isPublished;
        public bool IsPublished
        {
            get => _isPublished;
            set => SetProperty(ref _isPublished, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Inserted into CarStateText's ready, pending and fallback messages; a change still
        /// triggers the full recalculation, though only that text depends on it.
        /// </summary>
        private string _vehicleMakeAndModel;
        public string VehicleMakeAndModel
        {
            get => _vehicleMakeAndModel;
            set => SetProperty(ref _vehicleMakeAndModel, value, AllCalculatedPropertiesChanged);
        }
        #endregion

        #region Calculated Properties

        /// <summary>
        /// True for a ready car, meaning verified documents plus submitted trip preferences, that
        /// is not yet published.
        /// </summary>
        public bool IsCarNotPublished => IsCarReady && !IsPublished;

        /// <summary>
        /// Alredor is skipped entirely when IsAlredorOptional is true, whatever its status.
        /// </summary>
        public bool IsAllDocumentsVerified => LicenseVerification == LicenseVerification.Verified
             && (AlredorInspection == VerificationStatus.Verified || IsAlredorOptional)
             && InsuranceVerification == InsuranceVerification.Verified;

        /// <summary>
        /// IsCarReady ignores IsPublished, and the three visibility flags below reuse it, so
        /// rating, bookings and separator show as soon as the car is ready, whether published or
        /// not.
        /// </summary>
        public bool IsCarReady => IsAllDocumentsVerified && IsTripPreferencesSubmitted;
        /// <summary>
        /// Broader than IsCarNotPublished because missing trip preferences also make it true.
        /// Example: all verified, trips not submitted, published true gives true here but false for
        /// IsCarNotPublished.
        /// </summary>
        public bool IsCarReadyButNotPublished => IsAllDocumentsVerified && (!IsTripPreferencesSubmitted || !IsPublished);

        public bool IsCarPublished => IsCarReady && IsPublished;

        public bool IsRatingVisible => IsCarReady;
        public bool IsBookingsAndReviewsVisible => IsCarReady;
        public bool IsSeparatorVisible => IsCarReady;
        /// <summary>
        /// Price needs only verified documents, so it can show before trip preferences are
        /// submitted.
        /// </summary>
        public bool IsPriceVisible => IsAllDocumentsVerified;

        /// <summary>
        /// Branch order sets precedence: a missing document outranks a rejected one, which outranks
        /// an expired one, which outranks a pending one. Example: license Rejected and insurance
        /// NotSubmitted lands in the not-submitted branch and lists only the insurance header, so
        /// the rejection is not mentioned.
        /// </summary>
        public string TagText
        {
            get
            {
                // This test repeats IsAllDocumentsVerified plus both flags, matching
                // IsCarPublished; if either definition changes, the other must change with it.
                if (LicenseVerification == LicenseVerification.Verified
                    && (AlredorInspection == VerificationStatus.Verified || IsAlredorOptional)
                    && InsuranceVerification == InsuranceVerification.Verified
                    && IsTripPreferencesSubmitted && IsPublished)
                {
                    return AppResource.published;
                }
                else if (LicenseVerification == LicenseVerification.NotVerified
                         || (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                         || InsuranceVerification == InsuranceVerification.NotSubmitted)
                {
                    // The branch condition is the OR of these three checks, so the list always
                    // holds one to three names, joined with a comma and a space into the format
                    // argument.
                    var notSubmittedDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.NotVerified)
                        notSubmittedDoc.Add(AppResource.license);

                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                        notSubmittedDoc.Add(AppResource.alredorReport);

                    if (InsuranceVerification == InsuranceVerification.NotSubmitted)
                        notSubmittedDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.docsNotSubmitted, string.Join(", ", notSubmittedDoc));
                }
                else if (LicenseVerification == LicenseVerification.Rejected
                         || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                         || InsuranceVerification == InsuranceVerification.Rejected)
                {
                    var rejectedDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.Rejected)
                        rejectedDoc.Add(AppResource.license);
                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                        rejectedDoc.Add(AppResource.alredorReport);
                    if (InsuranceVerification == InsuranceVerification.Rejected)
                        rejectedDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.docsRejected, string.Join(", ", rejectedDoc));
                }
                else if (LicenseVerification == LicenseVerification.Expired
                         || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                         || InsuranceVerification == InsuranceVerification.Expired)
                {
                    var expiredDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.Expired)
                        expiredDoc.Add(AppResource.license);

                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                        expiredDoc.Add(AppResource.alredorReport);

                    if (InsuranceVerification == InsuranceVerification.Expired)
                        expiredDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.docsExpired, string.Join(", ", expiredDoc));
                }
                else if (LicenseVerification == LicenseVerification.Submitted
                         || LicenseVerification == LicenseVerification.Resubmitted
                         || (!IsAlredorOptional && (AlredorInspection == VerificationStatus.Submitted || AlredorInspection == VerificationStatus.Resubmitted))
                         || (InsuranceVerification == InsuranceVerification.Submitted
                             || InsuranceVerification == InsuranceVerification.Resubmitted))
                {
                    // The pending label comes from the common resource class, unlike the module
                    // resources used everywhere else here.
                    return Dalberex.Common.Resources.AppResource.pending;
                }

                // Reached when no document is missing, rejected, expired or pending, yet the car
                // is not both ready and published; for example all documents verified with
                // IsPublished false.
                return AppResource.unpublished;
            }
        }

        /// <summary>
        /// The three button properties are stored, not computed, and their setters have no
        /// recalculation callback; SetButtonState overwrites whatever was assigned from outside at
        /// the next input change.
        /// </summary>
        private string _mainButtonText;
        public string MainButtonText
        {
            get => _mainButtonText;
            set => SetProperty(ref _mainButtonText, value);
        }

        private bool _isButtonPrimary;
        public bool IsButtonPrimary
        {
            get => _isButtonPrimary;
            set => SetProperty(ref _isButtonPrimary, value);
        }

        /// <summary>
        /// Uses the same branch order and document lists as TagText but yields longer messages; the
        /// ready, pending and fallback branches format VehicleMakeAndModel into the text.
        /// </summary>
        public string CarStateText
        {
            get
            {
                if (LicenseVerification == LicenseVerification.Verified
                    && (AlredorInspection == VerificationStatus.Verified || IsAlredorOptional)
                    && InsuranceVerification == InsuranceVerification.Verified
                    && IsTripPreferencesSubmitted && IsPublished)
                {
                    return string.Format(AppResource.congratsYourCarDetailsHasBeenVerified, VehicleMakeAndModel);
                }
                else if (LicenseVerification == LicenseVerification.NotVerified
                    || (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                    || InsuranceVerification == InsuranceVerification.NotSubmitted)
                {
                    // Built from the same resources and checks as TagText, so the documents named
                    // here match the tag for the same state.
                    var notSubmittedDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.NotVerified)
                        notSubmittedDoc.Add(AppResource.license);

                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                        notSubmittedDoc.Add(AppResource.alredorReport);

                    if (InsuranceVerification == InsuranceVerification.NotSubmitted)
                        notSubmittedDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.pleaseSubmitToVerfiy, string.Join(", ", notSubmittedDoc));
                }
                else if (LicenseVerification == LicenseVerification.Rejected
                     || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                     || InsuranceVerification == InsuranceVerification.Rejected)
                {
                    var rejectedDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.Rejected)
                        rejectedDoc.Add(AppResource.license);

                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                        rejectedDoc.Add(AppResource.alredorReport);

                    if (InsuranceVerification == InsuranceVerification.Rejected)
                        rejectedDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.unfortunatelyRejected, string.Join(", ", rejectedDoc));
                }
                else if (LicenseVerification == LicenseVerification.Expired
                         || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                         || InsuranceVerification == InsuranceVerification.Expired)
                {
                    var expiredDoc = new List<string>();
                    if (LicenseVerification == LicenseVerification.Expired)
                        expiredDoc.Add(AppResource.license);

                    if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                        expiredDoc.Add(AppResource.alredorReport);

                    if (InsuranceVerification == InsuranceVerification.Expired)
                        expiredDoc.Add(AppResource.insuranceHeader);

                    return string.Format(AppResource.unfortunatelyExpired, string.Join(", ", expiredDoc));
                }
                else if (LicenseVerification == LicenseVerification.Submitted
                         || LicenseVerification == LicenseVerification.Resubmitted
                         || (!IsAlredorOptional && (AlredorInspection == VerificationStatus.Submitted || AlredorInspection == VerificationStatus.Resubmitted))
                         || (InsuranceVerification == InsuranceVerification.Submitted
                             || InsuranceVerification == InsuranceVerification.Resubmitted))
                {
                    return string.Format(AppResource.processOfCar, VehicleMakeAndModel);
                }

                // The fallback picks between two verified messages on IsTripPreferencesSubmitted.
                // Example: all documents verified, trips submitted, not published yields the
                // AllValid text; with trips not submitted it yields the other one.
                return string.Format(IsTripPreferencesSubmitted
                    ? AppResource.congratsYourCarHasBeenVerifiedAllValid
                    : AppResource.congratsYourCarHasBeenVerified, VehicleMakeAndModel);
            }
        }

        /// <summary>
        /// Repeats only the expired condition, not the branch precedence, so it can be true while
        /// TagText shows the not-submitted or rejected message.
        /// </summary>
        public bool IsTagAlerted
        {
            get => LicenseVerification == LicenseVerification.Expired
                  || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                  || InsuranceVerification == InsuranceVerification.Expired;
        }

        /// <summary>
        /// Repeats only the rejected condition and, like IsTagAlerted, does not depend on which
        /// branch TagText chose; it can be true alongside a not-submitted tag.
        /// </summary>
        public bool IsEditButtonHighlighted
        {
            get => LicenseVerification == LicenseVerification.Rejected
                   || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                   || InsuranceVerification == InsuranceVerification.Rejected;
        }

        #endregion

        #region command properties

        /// <summary>
        /// Command setters also trigger the recalculation because SetButtonState copies the current
        /// command reference into ButtonCommand; without it, a command assigned after the statuses
        /// would not reach the button until some input changed.
        /// </summary>
        private ICommand _licenseCommand;
        public ICommand LicenseCommand
        {
            get => _licenseCommand;
            set => SetProperty(ref _licenseCommand, value, AllCalculatedPropertiesChanged);
        }

        private ICommand _alredorCommand;
        public ICommand AlredorCommand
        {
            get => _alredorCommand;
            set => SetProperty(ref _alredorCommand, value, AllCalculatedPropertiesChanged);
        }

        private ICommand _insuranceCommand;
        public ICommand InsuranceCommand
        {
            get => _insuranceCommand;
            set => SetProperty(ref _insuranceCommand, value, AllCalculatedPropertiesChanged);
        }

        private ICommand _editPageCommand;
        public ICommand EditPageCommand
        {
            get => _editPageCommand;
            set => SetProperty(ref _editPageCommand, value, AllCalculatedPropertiesChanged);
        }

        private ICommand _publishCarCommand;
        public ICommand PublishCarCommand
        {
            get => _publishCarCommand;
            set => SetProperty(ref _publishCarCommand, value, AllCalculatedPropertiesChanged);
        }

        /// <summary>
        /// Holds whichever command SetButtonState picked, or null when no action applies.
        /// </summary>
        private ICommand _buttonCommand;
        public ICommand ButtonCommand
        {
            get => _buttonCommand;
            set => SetProperty(ref _buttonCommand, value);
        }

        #endregion

        #endregion

        /// <summary>
        /// The thirteen computed properties have no setters of their own, so their notifications
        /// are raised here by name; a new computed property needs a line added here. The stored
        /// button properties raise their own notifications from inside SetButtonState, and only
        /// when they change.
        /// </summary>
        private void AllCalculatedPropertiesChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsAllDocumentsVerified)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCarReady)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCarNotPublished)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCarReadyButNotPublished)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCarPublished)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRatingVisible)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBookingsAndReviewsVisible)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSeparatorVisible)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPriceVisible)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(TagText)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsTagAlerted)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(CarStateText)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEditButtonHighlighted)));
            SetButtonState();
        }

        /// <summary>
        /// The first branch leaves IsPublished out of its test, so every ready car lands there and
        /// gets either a primary publish button or no button. In the document branches, a single
        /// listed document maps to its own update text and command, while two or three send the
        /// user to EditPageCommand with the resubmit text.
        /// </summary>
        private void SetButtonState()
        {
            if (LicenseVerification == LicenseVerification.Verified
                && (AlredorInspection == VerificationStatus.Verified || IsAlredorOptional)
                && InsuranceVerification == InsuranceVerification.Verified
                && IsTripPreferencesSubmitted)
            {
                // A published ready car offers no action, so text and command are cleared to null.
                if (IsPublished)
                {
                    MainButtonText = null;
                    ButtonCommand = null;
                    IsButtonPrimary = false;
                }
                else
                {
                    // This is the only case that marks the button as primary; every other branch
                    // sets it false.
                    MainButtonText = AppResource.publishCar;
                    ButtonCommand = PublishCarCommand;
                    IsButtonPrimary = true;
                }
            }
            else if (LicenseVerification == LicenseVerification.NotVerified
                     || (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                     || InsuranceVerification == InsuranceVerification.NotSubmitted)
            {
                // At least one name is always added because the branch condition is the OR of
                // these checks, so Count is 1, 2 or 3.
                var notSubmittedDoc = new List<string>();
                if (LicenseVerification == LicenseVerification.NotVerified)
                    notSubmittedDoc.Add(AppResource.license);
                if (!IsAlredorOptional && AlredorInspection == VerificationStatus.NotSubmitted)
                    notSubmittedDoc.Add(AppResource.alredorReport);
                if (InsuranceVerification == InsuranceVerification.NotSubmitted)
                    notSubmittedDoc.Add(AppResource.insuranceHeader);

                // Example: only insurance NotSubmitted gives one entry, the update-insurance text
                // and InsuranceCommand; license NotVerified plus insurance NotSubmitted gives two
                // and falls to the resubmit button.
                if (notSubmittedDoc.Count == 1)
                {
                    var notSubmittedSingle = notSubmittedDoc.First();
                    // The command is chosen by comparing display strings with the resource values.
                    // This depends on the license, alredorReport and insuranceHeader resources
                    // being different texts. If two are equal, the first test here wins.
                    if (notSubmittedSingle == AppResource.license)
                    {
                        MainButtonText = AppResource.updateVehicleLicense;
                        ButtonCommand = LicenseCommand;
                        IsButtonPrimary = false;
                    }
                    else if (notSubmittedSingle == AppResource.alredorReport)
                    {
                        MainButtonText = AppResource.uploadResults;
                        ButtonCommand = AlredorCommand;
                        IsButtonPrimary = false;
                    }
                    else if (notSubmittedSingle == AppResource.insuranceHeader)
                    {
                        MainButtonText = AppResource.updateVehicleInsurance;
                        ButtonCommand = InsuranceCommand;
                        IsButtonPrimary = false;
                    }
                }
                else
                {
                    MainButtonText = AppResource.resubmitDetails;
                    ButtonCommand = EditPageCommand;
                    IsButtonPrimary = false;
                }
            }
            else if (LicenseVerification == LicenseVerification.Rejected
                     || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                     || InsuranceVerification == InsuranceVerification.Rejected)
            {
                // The rejected and expired branches repeat the not-submitted mapping exactly, with
                // the same texts and commands for a single document and for several.
                var rejectedDoc = new List<string>();
                if (LicenseVerification == LicenseVerification.Rejected)
                    rejectedDoc.Add(AppResource.license);
                if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Rejected)
                    rejectedDoc.Add(AppResource.alredorReport);
                if (InsuranceVerification == InsuranceVerification.Rejected)
                    rejectedDoc.Add(AppResource.insuranceHeader);

                // Example: license and insurance both Rejected gives two entries, so
                // EditPageCommand with the resubmitDetails text is chosen.
                if (rejectedDoc.Count == 1)
                {
                    var rejectedDocSingle = rejectedDoc.First();
                    if (rejectedDocSingle == AppResource.license)
                    {
                        MainButtonText = AppResource.updateVehicleLicense;
                        ButtonCommand = LicenseCommand;
                        IsButtonPrimary = false;
                    }
                    else if (rejectedDocSingle == AppResource.alredorReport)
                    {
                        MainButtonText = AppResource.uploadResults;
                        ButtonCommand = AlredorCommand;
                        IsButtonPrimary = false;
                    }
                    else if (rejectedDocSingle == AppResource.insuranceHeader)
                    {
                        MainButtonText = AppResource.updateVehicleInsurance;
                        ButtonCommand = InsuranceCommand;
                        IsButtonPrimary = false;
                    }
                }
                else
                {
                    MainButtonText = AppResource.resubmitDetails;
                    ButtonCommand = EditPageCommand;
                    IsButtonPrimary = false;
                }
            }
            else if (LicenseVerification == LicenseVerification.Expired
                     || (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                     || InsuranceVerification == InsuranceVerification.Expired)
            {
                var expiredDoc = new List<string>();
                if (LicenseVerification == LicenseVerification.Expired)
                    expiredDoc.Add(AppResource.license);
                if (!IsAlredorOptional && AlredorInspection == VerificationStatus.Expired)
                    expiredDoc.Add(AppResource.alredorReport);
                if (InsuranceVerification == InsuranceVerification.Expired)
                    expiredDoc.Add(AppResource.insuranceHeader);

                // Example: only Alredor Expired, with IsAlredorOptional false, gives the
                // upload-results text and AlredorCommand.
                if (expiredDoc.Count == 1)
                {
                    var expiredDocSingle = expiredDoc.First();
                    if (expiredDocSingle == AppResource.license)
                    {
                        MainButtonText = AppResource.updateVehicleLicense;
                        ButtonCommand = LicenseCommand;
                        IsButtonPrimary = false;
                    }
                    else if (expiredDocSingle == AppResource.alredorReport)
                    {
                        MainButtonText = AppResource.uploadResults;
                        ButtonCommand = AlredorCommand;
                        IsButtonPrimary = false;
                    }
                    else if (expiredDocSingle == AppResource.insuranceHeader)
                    {
                        MainButtonText = AppResource.updateVehicleInsurance;
                        ButtonCommand = InsuranceCommand;
                        IsButtonPrimary = false;
                    }
                }
                else
                {
                    MainButtonText = AppResource.resubmitDetails;
                    ButtonCommand = EditPageCommand;
                    IsButtonPrimary = false;
                }
            }
            else if (LicenseVerification == LicenseVerification.Submitted
                     || LicenseVerification == LicenseVerification.Resubmitted
                     || (!IsAlredorOptional && (AlredorInspection == VerificationStatus.Submitted || AlredorInspection == VerificationStatus.Resubmitted))
                     || (InsuranceVerification == InsuranceVerification.Submitted
                         || InsuranceVerification == InsuranceVerification.Resubmitted))
            {
                // While any document is pending review and none is missing, rejected or expired,
                // no action is offered.
                MainButtonText = null;
                ButtonCommand = null;
                IsButtonPrimary = false;
            }
            else
            {
                // The fallback also clears the button. For example, all documents verified but
                // trip preferences not submitted fails the first test and no document branch, so
                // it ends here with no action.
                MainButtonText = null;
                ButtonCommand = null;
                IsButtonPrimary = false;
            }
        }
    }
}
