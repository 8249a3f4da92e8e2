/*
 * Keyboard return-key styles, numbered 0 to 11 implicitly by declaration order.
 */
namespace Dalberex.Common.Enums
{
    public enum ReturnKeyType
    {
        Default,
        Go,
        Google,
        Join,
        Next,
        Route,
        Search,
        Send,
        Yahoo,
        Done,
        EmergencyCall,
        Continue
    }
}
