using System.IO;

namespace ElneRex.Models
{
    /// <summary>
    /// Drive arithmetic for game folders: the root a path lies on, in the form two roots can be
    /// compared by.
    /// </summary>
    internal static class DriveCalcUtil
    {
        /// <summary>
        /// The root of the path's full form, upper-cased, so "c:\Games" and "C:\x" give one root.
        /// </summary>
        public static string GetRootPathToCompare(string path)
        {
            return Path.GetPathRoot(Path.GetFullPath(path)).ToUpperInvariant();
        }
    }
}
