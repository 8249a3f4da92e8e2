/*
 * Provides an Init method whose body is empty, so calling it does nothing.
 */
namespace Dalberex.Droid.Renderers
{
    public static class Calendar
    {
        public static void Init()
        {
        }
    }
}
