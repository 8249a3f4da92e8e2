/*
 * Lets views ask whether a customizable feature should be shown.
 */
using Dalberex.Modules.Messaging.Enums;

namespace Dalberex.Modules.Messaging.ViewModels
{
    public interface IApplicationStateViewModel
    {
        bool IsFeatureVisible(CustomizableFeatures feature);
    }
}
