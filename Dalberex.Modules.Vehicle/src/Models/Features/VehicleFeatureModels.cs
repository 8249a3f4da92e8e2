/*
 * Small vehicle models: a named choice, trip and view counts, a trim with code and name, and flags
 * for which registration steps (specs, images, license, pricing) are complete.
 */
namespace Dalberex.Modules.Vehicle.Models.Features
{
    public sealed class Choice
    {
        public string ChoiceCode { get; set; }

        public string Name { get; set; }
    }

    public sealed class Profile
    {
        public int TripsCount { get; set; }

        public int ViewsCount { get; set; }
    }

    public sealed class Trim
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public Trim()
        {
        }

        /// <summary>
        /// Builds a trim known only by its code, leaving Name null.
        /// </summary>
        public Trim(string code)
        {
            Code = code;
        }
    }

    public sealed class VehicleRegistrationProgress
    {
        public bool IsSpecsCompleted { get; set; }

        public bool IsImagesCompleted { get; set; }

        public bool IsLicenseCompleted { get; set; }

        public bool IsPricingCompleted { get; set; }
    }
}
