/*
 * Reads hardware details through WMI queries and returns each one as a display string. Most
 * getters go through ExecuteScalar, which throws when no value is found, and catch that to return
 * "-". The two memory getters run their own queries without a try block. They sum a property
 * across all returned rows and scale the total by 1024 twice.
 */
namespace ElneRex.Helpers
{
    using System;
    using System.Management;

    public class DeviceHelper
    {
        public static string GetCpuName()
        {
            string result = string.Empty;
            string cpuName = String.Empty;
            try
            {
                result = DeviceHelper.ExecuteScalar("Win32_Processor", "Name");
                // Any text before "Intel(R) Core" is dropped; names without that marker, such as
                // other vendors' names, are kept whole.
                var start = result.IndexOf("Intel(R) Core");
                if (start != -1)
                {
                    cpuName = result.Substring(start);
                }
                else
                {
                    cpuName = result;
                }

                return !string.IsNullOrEmpty(cpuName) ? cpuName : "-";
            }
            catch (Exception)
            {
                return "-";
            }
        }

        public static string GetVga()
        {
            try
            {
                string result = DeviceHelper.ExecuteScalar("Win32_VideoController", "Description");
                return string.IsNullOrEmpty(result) ? "-" : result;
            }
            catch (Exception)
            {
                return "-";
            }
        }

        public static string GetUsedMemory()
        {
            string totalMemServer = string.Empty;
            ulong totalLoss = 0;

            ulong totalMem = 0;
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    // TotalVisibleMemorySize and FreePhysicalMemory are reported in kilobytes, so
                    // their difference is the used memory in KB.
                    totalMem += (ulong)obj["TotalVisibleMemorySize"];
                    totalLoss += (ulong)obj["FreePhysicalMemory"];
                }
            }

            // Dividing by 1024 twice turns KB into whole gigabytes, truncating: 16777216 KB total
            // minus 8388608 KB free gives 8.
            totalMemServer = (((totalMem - totalLoss) / 1024) / 1024).ToString();
            if (string.IsNullOrEmpty(totalMemServer))
            {
                return "-";
            }

            return totalMemServer;
        }

        public static string GetTotalMemory()
        {
            string totalMemServer = string.Empty;
            ulong totalMem = 0;
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Capacity is given per memory module in bytes, so the sum covers all
                    // installed modules.
                    totalMem += (ulong)obj["Capacity"];

                }
            }

            // Dividing bytes by 1024 twice gives megabytes: two 8589934592-byte modules sum to
            // 17179869184, which gives 16384.
            totalMemServer = ((totalMem) / 1024 / 1024).ToString();
            if (string.IsNullOrEmpty(totalMemServer))
            {
                return "-";
            }

            return totalMemServer;
        }

        public static string GetCpuSpeed()
        {
            try
            {
                string result = DeviceHelper.ExecuteScalar("Win32_Processor", "MaxClockSpeed");
                return string.IsNullOrEmpty(result) ? "-" : result;
            }
            catch (Exception)
            {
                return "-";
            }
        }

        public static string GetNumberOfLogicalProcessor()
        {
            try
            {
                string result = DeviceHelper.ExecuteScalar("Win32_Processor", "NumberOfLogicalProcessors");
                return string.IsNullOrEmpty(result) ? "-" : result;
            }
            catch (Exception)
            {
                return "-";
            }
        }
        public static string GetNumberOfPhysicalProcessor()
        {
            try
            {
                string result = DeviceHelper.ExecuteScalar("Win32_Processor", "NumberOfCores");
                return string.IsNullOrEmpty(result) ? "-" : result;
            }
            catch (Exception)
            {
                return "-";
            }
        }

        public static string GetMainBoardInfo()
        {
            string mbService = "Win32_BaseBoard";
            try
            {
                // These are two separate queries on the same class; if either one throws, the
                // catch returns "-" for the whole string.
                string mbInfo =
                $"{DeviceHelper.ExecuteScalar(mbService, "Manufacturer")} {DeviceHelper.ExecuteScalar(mbService, "Product")}";
                return !string.IsNullOrEmpty(mbInfo) ? mbInfo : "-";
            }
            catch (Exception)
            {
                return "-";
            }
        }

        /// <summary>
        /// Runs SELECT column FROM category and returns the column from the last row enumerated, so
        /// with several processors or adapters the earlier rows are overwritten.
        /// </summary>
        public static string ExecuteScalar(string category, string column)
        {
            string result = string.Empty;
            using (var searcher = new ManagementObjectSearcher("SELECT " + column + " FROM " + category))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    result = Convert.ToString(obj[column]);
                }
            }

            // A null property converts to an empty string, so missing values and empty results
            // both end in this exception, which the callers turn into "-".
            if (string.IsNullOrEmpty(result))
            {
                throw new Exception($"{category}.{column} could not be determined!");
            }
            return result;
        }
    }
}
