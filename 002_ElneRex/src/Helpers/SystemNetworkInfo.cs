using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace ElneRex
{
    /// <summary>
    /// What the sign-in gate is told about this machine: its local address, the network adapters that are up and an id
    /// made from the machine name and the adapters' hardware addresses.
    /// </summary>
    public static class SystemNetworkInfo
    {
        private static NetworkInterface[] UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();
        }

        /// <summary>The first IPv4 address of an adapter that is up; empty when there is none.</summary>
        public static string GetLocalIpAddress()
        {
            var address = UpInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address?.Address.ToString() ?? string.Empty;
        }

        /// <summary>One "name type address" entry per adapter that is up, joined by "; ".</summary>
        public static string GetNetworkInfo()
        {
            return string.Join("; ", UpInterfaces().Select(n => string.Format("{0} {1} {2}", n.Name, n.NetworkInterfaceType, n.GetPhysicalAddress())));
        }

        /// <summary>The SHA-256 of the machine name and the adapters' hardware addresses, as hex.</summary>
        public static string GetHardwareId()
        {
            string source = Environment.MachineName + string.Concat(UpInterfaces().Select(n => n.GetPhysicalAddress().ToString()));
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(source)).Select(b => b.ToString("x2")));
            }
        }
    }
}
