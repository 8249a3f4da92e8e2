/*
 * Social media platforms; Facebook is 0 and therefore the default.
 */
namespace Dalberex.Common.Enums
{
    public enum SocialMediaPlatformType
    {
        Facebook,
        LinkedIn
    }
}
