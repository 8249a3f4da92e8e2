/*
 * Mode enums that tell each add-vehicle, pricing, insurance and licensing page how it was opened,
 * plus option and state enums used by those pages. Every enum uses implicit values starting at
 * zero, so reordering or inserting members changes their integer values. An unset field takes the
 * first member: None for each page-mode enum.
 */
namespace Dalberex.Modules.Vehicle.ViewModels
{
    public enum PricingPageMode
    {
        None,
        New,
        Edit,
        EditAll,
        EditAndBack,
        Publish,
        Rejection
    }

    public enum AddVehicleImagesPageMode
    {
        None,
        New,
        Edit
    }

    public enum AddVehicleLicensePageMode
    {
        None,
        New,
        Edit
    }

    public enum AddVehicleInfoPageMode
    {
        None,
        New,
        Edit,
        UpdateSingleVehicleLocation,
        UpdateMultipleVehicleLocations
    }

    public enum AddVehicleSpecsPageMode
    {
        None,
        New,
        Edit
    }

    public enum AddInsurancePolicyPageMode
    {
        None,
        New,
        Edit,
        EditInsuranceOnly
    }

    public enum InsurancePackageChoicePageMode
    {
        None,
        New,
        Edit
    }

    public enum ElmeliaInsuranceInformationPageMode
    {
        None,
        New,
        Edit
    }

    public enum OwnInsuranceInformationPageMode
    {
        None,
        New,
        Edit
    }

    /// <summary>
    /// Unlike the page modes, this enum has no None member, so its default is AddNewVehicle.
    /// </summary>
    public enum AddVehicleMode
    {
        AddNewVehicle,
        EditVehicle
    }

    public enum AddVehicleSpecsFields
    {
        Description,
        Features,
        Accessories,
        SmokingOptions
    }

    public enum MinNumOfDaysOptions
    {
        WithoutBonus,
        WithBonus,
        Shortage
    }

    public enum HighSeasonState
    {
        None,
        Verified,
        Rejected
    }

    public enum BlockTimesState
    {
        None,
        Verified,
        Rejected,
        UserSelectedBlockedTimeLimit
    }

    public enum RentalAgreementType
    {
        HostInsurance,
        OwnInsurance
    }

    public enum LicenseVerificationFormOption
    {
        OwnByMe,
        OwnByAnotherIndividual,
        Company
    }

    public enum UberStatus
    {
        NotVerified,
        Pending,
        Verified,
        Rejected
    }
}

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    /// <summary>
    /// Follows the same None, New and Edit pattern as the page modes above, with an extra Accident
    /// mode. It lives in the AddVehicle namespace.
    /// </summary>
    public enum RepairLocationsPageMode
    {
        None,
        New,
        Edit,
        Accident
    }
}
