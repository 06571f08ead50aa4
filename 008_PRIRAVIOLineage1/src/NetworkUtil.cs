/*
 * Reads big-endian (network order) integers from byte arrays and converts them to host order;
 * ToByte just returns the first byte.
 */
using System.Net;

namespace PRIRAVIO.Lineage1
{
    class NetworkUtil
    {
        public static int ToInteger(byte[] buffer, int index = 0)
        {
            return IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(buffer, index));
        }

        public static short ToShort(byte[] buffer, int index = 0)
        {
            return IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(buffer, index));
        }

        public static byte ToByte(byte[] buffer)
        {
            return buffer[0];
        }
    }
}
