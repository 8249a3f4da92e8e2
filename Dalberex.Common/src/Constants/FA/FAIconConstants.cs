/*
 * Holds one icon glyph string constant.
 */
namespace Dalberex.Common.Constants.FA
{
    public static class FAIconConstants
    {
        public const string TimesLight = "\uf00d";
    }
}
