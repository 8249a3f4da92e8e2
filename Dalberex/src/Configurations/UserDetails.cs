/*
 * Declares an empty sealed class that holds no data or behaviour.
 */
namespace Dalberex.Configurations
{
    public sealed class UserDetails
    {
    }
}
