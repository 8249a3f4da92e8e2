/*
 * Reports whether currentVersion is the same as or newer than newVersion by comparing
 * dot-separated parts as integers from left to right, stopping at the first part that differs. An
 * empty current version counts as older, an empty new version counts as older than any current
 * one, and two empty versions count as equal.
 */
using System;

namespace Dalberex.Common.Extensions
{
    public static class VersionComparison
    {
        public static bool IsLatestVersion(this string currentVersion, string newVersion)
        {
            if (string.IsNullOrEmpty(currentVersion) && string.IsNullOrEmpty(newVersion)) return true;
            else if (string.IsNullOrEmpty(currentVersion)) return false;
            else if (string.IsNullOrEmpty(newVersion)) return true;

            var currentVersions = currentVersion.Split(".");
            var newVersions = newVersion.Split(".");
            if (currentVersions == null || currentVersions.Length == 0) return false;
            if (newVersions == null || newVersions.Length == 0) return true;

            for (int index = 0; index < currentVersions.Length; index++)
            {
                // Extra parts in currentVersion make it newer. "1.2.1" against "1.2" gives true;
                // "1.2" against "1.2.1" gives false, and "1.2" against "1.2" gives true.
                if (index > newVersions.Length - 1) return true;

                // A part that is not an integer parses as 0, so "1.2-beta" compares like "1.0".
                int.TryParse(currentVersions[index], out var currentSubVersion);
                int.TryParse(newVersions[index], out var newSubVersion);

                if (currentSubVersion > newSubVersion) return true;
                else if (newSubVersion > currentSubVersion) return false;
            }

            return currentVersions.Length >= newVersions.Length;
        }
    }
}
