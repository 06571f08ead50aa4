/*
 * Builds the binary requests that ask the update server how many files each list holds, and reads
 * back one count answer. Every request starts with a four-byte header from MakeHeader and a
 * big-endian local timestamp. The header holds 0xFF, the request type and the big-endian size of
 * what follows. Pack-target requests also add a big-endian length and the NUL-terminated pack
 * name. SendDownloadInfo packs seven such requests into one send, SendRequest and
 * SendPackTargetCountRequest send one each, and ReceiveFileCountResponse reads one reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using static PRIRAVIO.Lineage1.NetworkModule;

namespace PRIRAVIO.Lineage1
{
    class DownloadInfoRequester
    {
        private NetworkModule m_network;
        /// <summary>
        /// Size of the fixed header, and also of the timestamp that follows it in every request.
        /// </summary>
        private const int HEADER_SIZE = 4;

        public DownloadInfoRequester(NetworkModule network)
        {
            m_network = network;
        }

        public void SendDownloadInfo()
        {
            byte[] mainListCountRequestHeader = RequestFileCount(RequestType.MAIN_LIST_COUNT);
            byte[] resListCountRequestHeader = RequestFileCount(RequestType.RES_LIST_COUNT);

            var buffer = new List<byte>();
            buffer.AddRange(mainListCountRequestHeader);
            buffer.AddRange(resListCountRequestHeader);

            // Only "sprite" asks for the resource list count and carries the resource timestamp;
            // the other four use the main list. Together with the two count requests, the single
            // send is 8+8+15+15+16+13+17 = 92 bytes.
            string[] packTargets = { "data", "tile", "image", "ui", "sprite" };
            foreach (string type in packTargets)
            {
                RequestType requestType = RequestType.PACK_TARGET_FILE_LIST_COUNT;
                if (type == "sprite") //여기는 하드코딩 아니고 설계
                {
                    requestType = RequestType.PACK_TARGET_RES_LIST_COUNT;
                }
                byte[] packTargetRequestHeader = RequestPackTargetCount(requestType, type);
                buffer.AddRange(packTargetRequestHeader);
            }
            m_network.Send(buffer.ToArray(), buffer.Count);
        }

        public void SendRequest(RequestType type)
        {
            // Any other request type is ignored and nothing is sent.
            if (type == RequestType.MAIN_LIST_COUNT || type == RequestType.RES_LIST_COUNT || type == RequestType.RECOVERY_LIST_COUNT)
            {
                byte[] header = RequestFileCount(type);
                m_network.Send(header, header.Length);
            }
        }

        public void SendPackTargetCountRequest(string packType)
        {
            RequestType requestType = RequestType.PACK_TARGET_FILE_LIST_COUNT;
            if (packType == "sprite")
            {
                requestType = RequestType.PACK_TARGET_RES_LIST_COUNT;
            }
            byte[] header = RequestPackTargetCount(requestType, packType);
            m_network.Send(header, header.Length);
        }

        public int ReceiveFileCountResponse()
        {
            byte[] headerBuffer = null;
            // First reads a one-byte marker plus a four-byte payload length, then exactly that
            // many payload bytes, and decodes the first four of them as the count.
            if (m_network.Recieve(ref headerBuffer, HEADER_SIZE + 1) != -1)
            {
                byte fromServer;
                fromServer = headerBuffer[0];
                int dataSize = NetworkUtil.ToInteger(headerBuffer, 1);


                byte[] dataBuffer = null;
                if (m_network.Recieve(ref dataBuffer, dataSize) != -1)
                {
                    if (dataBuffer.Length != 0)
                    {
                        return NetworkUtil.ToInteger(dataBuffer, 0);
                    }
                }
            }
            // -1 here means either a failed receive or an empty payload.
            return -1;
        }

        private byte[] RequestFileCount(RequestType type)
        {
            // Four header bytes plus a four-byte timestamp, so the trailer size passed to
            // MakeHeader is HEADER_SIZE.
            byte[] request = new byte[8];
            BinaryWriter writer = new BinaryWriter(new MemoryStream(request));

            writer.Write(MakeHeader(type, HEADER_SIZE));
            writer.Write(GetTimestamp(type));

            return request;
        }

        private byte[] RequestPackTargetCount(RequestType type, string packType)
        {
            // The trailer is the timestamp, a two-byte length, the name and its NUL. For "data"
            // that is 4 + 2 + 4 + 1 = 11, so the request is 15 bytes. The sizes assume one byte
            // per character, which holds for the ASCII names used here.
            short trailerSize = (short)(HEADER_SIZE + 2 + packType.Length + 1);
            byte[] request = new byte[HEADER_SIZE + trailerSize];
            BinaryWriter writer = new BinaryWriter(new MemoryStream(request));

            writer.Write(MakeHeader(type, trailerSize));
            writer.Write(GetTimestamp(type == RequestType.PACK_TARGET_RES_LIST_COUNT ? RequestType.RES_LIST_COUNT : RequestType.MAIN_LIST_COUNT));

            // The length includes the terminating NUL, e.g. 5 for "data".
            short utf8TypeStringLength = IPAddress.HostToNetworkOrder((short)(packType.Length + 1));

            writer.Write(utf8TypeStringLength);
            WriteString(ref writer, packType);

            return request;
        }

        private int GetTimestamp(RequestType type)
        {
            int ret = 0;
            switch(type)
            {
                case RequestType.MAIN_LIST_COUNT:
                    ret = m_network.GetTimestamp(LauncherFileController.TimestampType.MAIN);
                    break;
                case RequestType.RES_LIST_COUNT:
                    ret = m_network.GetTimestamp(LauncherFileController.TimestampType.RESOURCE);
                    break;
                case RequestType.RECOVERY_LIST_COUNT:
                    ret = 0; //complete recovery files
                    break;
            }

            m_network.PrintLog(string.Format("file count {0} : {1}", type, ret));

            // The value is logged before the swap, so the log shows the host value; the swap makes
            // BinaryWriter emit it big-endian on a little-endian host.
            ret = IPAddress.HostToNetworkOrder(ret);

            return ret;
        }

        private void WriteString(ref BinaryWriter writer, string str)
        {
            foreach (char ch in str)
            {
                // BinaryWriter writes each char in its default UTF-8 encoding, which is one byte
                // for ASCII.
                writer.Write(ch);
            }
            writer.Write('\0');
        }

        private int MakeHeader(RequestType type, short trailerSize)
        {
            // Example: type byte t with trailer size 11 gives the bytes FF t 00 0B. Turning them
            // into an int with BitConverter and writing it back through BinaryWriter keeps this
            // byte order on a little-endian host.
            byte[] header = { 0xFF, (byte)type, 0, 0 };
            trailerSize = IPAddress.HostToNetworkOrder(trailerSize);
            byte[] trailerSizeBytes = BitConverter.GetBytes(trailerSize);
            header[2] = trailerSizeBytes[0]; //headerSize one BYTE
            header[3] = trailerSizeBytes[1];

            return BitConverter.ToInt32(header, 0);
        }
    }
}
