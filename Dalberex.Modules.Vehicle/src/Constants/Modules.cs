/*
 * Module name keys. The three trip keys are built by prefixing "Trip_" to other constants, and
 * Dalberex_ImagePreview equals its own member name through nameof.
 */
namespace Dalberex.Modules.Vehicle
{
    public static class Modules
    {
        public const string Dalberex_ImagePreview = nameof(Dalberex_ImagePreview);
        public const string Trip_PickupInstructions = "Trip_" + C.TRIP_PICK_UP_INSTRUCTIONS_KEY;
        public const string Trip_PayoutPolicy = "Trip_" + C.TRIP_PAYOUT_POLICY_KEY;
        public const string Trip_CancellationPolicy = "Trip_" + C.CANCELLATION_POLICY;
    }
}
