using System;
using Akavache.Sqlite3;
using Android.Runtime;

namespace Dalberex.Droid.Linker
{
    /// <summary>
    /// This class provides direct instructions to the linker about which types should
    /// have their code included in the final .apk file.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // Ticks is never negative, so this line never runs. The type reference still keeps the
            // linker from removing SQLiteEncryptedBlobCache.
            if (DateTime.Now.Ticks < 0)
                _ = typeof(SQLiteEncryptedBlobCache).FullName;
        }
    }
}
