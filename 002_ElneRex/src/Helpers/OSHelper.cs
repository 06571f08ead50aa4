/*
 * Answers whether the running Windows is a given release or earlier, by comparing the major and
 * minor numbers of Environment.OSVersion.Version with the fixed versions declared here.
 */
using System;

namespace ElneRex.Helpers
{
    public class OSHelper
    {
        public OSHelper()
        {
        }

        /// <summary>
        /// Only Major and Minor of these values are read by the checks below.
        /// </summary>
        public static readonly Version WindowsXpVersion = new Version(5, 1);
        public static readonly Version Windows2003Version = new Version(5, 2);
        public static readonly Version WindowsVistaVersion = new Version(6, 0);
        public static readonly Version Windows7Version = new Version(6, 1);
        public static readonly Version Windows8Version = new Version(6, 2);
        public static readonly Version Windows81Version = new Version(6, 3);



        /// Windows XP 5.1 
        /// Windows 2003 5.2 
        /// Windows VISTA 6.0 
        /// Windows 7 6.1 
        /// Windows 8 6.2 
        /// Windows 8.1 6.3 
        public static bool IsWindowsXpOrEarlier()
        {
            // With major 5, both 5.1 and 5.2 pass, so Windows 2003 also counts as XP or earlier.
            if (Environment.OSVersion.Version.Major <= Windows2003Version.Major)
            {
                return Environment.OSVersion.Version.Minor <= Windows2003Version.Minor;
            }

            return false;
        }


        public static bool IsWindows7OrEarlier()
        {
            if (Environment.OSVersion.Version.Major <= Windows7Version.Major)
            {
                // Any major below 6 is true; within 6, minors 0 and 1 pass, so 6.2 gives false,
                // and 10.0 fails the outer test.
                return Environment.OSVersion.Version.Major < Windows7Version.Major || Environment.OSVersion.Version.Minor <= Windows7Version.Minor;
            }

            return false;
        }

        public static bool IsWindows8OrEarlier()
        {
            if (Environment.OSVersion.Version.Major <= Windows8Version.Major)
            {
                // With major 6, minors up to 2 pass: 6.2 is true, 6.3 is false.
                return Environment.OSVersion.Version.Minor <= Windows8Version.Minor;
            }

            return false;
        }

        public static bool IsWindows81OrEarlier()
        {
            if (Environment.OSVersion.Version.Major <= Windows81Version.Major)
            {
                // Same shape with a minor limit of 3, so 6.3 is true and 10.0 fails the major
                // test.
                return Environment.OSVersion.Version.Minor <= Windows81Version.Minor;
            }

            return false;
        }
    }
}
