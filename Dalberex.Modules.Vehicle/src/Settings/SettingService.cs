/*
 * Exposes one string constant, Bold, naming a bold font.
 */
namespace Dalberex.Settings
{
    public static class SettingService
    {
        public const string Bold = "CircularStdBold";
    }
}
