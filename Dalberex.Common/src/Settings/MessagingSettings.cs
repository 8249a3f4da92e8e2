/*
 * Holds the "Messaging" group name and a never-assigned mock flag that is therefore always false.
 */
namespace Dalberex.Common.Settings
{
    public sealed class MessagingSettings
    {
        public readonly bool EnableMock;

        public readonly string MessagingSettingsGroup = "Messaging";
    }
}
