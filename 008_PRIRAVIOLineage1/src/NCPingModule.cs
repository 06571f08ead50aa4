/*
 * Keeps one on/off setting as a cached int, where -1 means unknown, 1 on and 0 off. Reading it
 * loads the value on demand from a four-byte file in the updater's working folder, where it is
 * stored XORed with a fixed constant. Changing it first writes the value into machine-wide
 * registry settings and then saves the file. Every I/O failure is logged through the updater and
 * swallowed.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PRIRAVIO.Lineage1
{
    public class NCPingModule
    {
        private const string PING_FILE_NAME = "ping.sev";
        private const int PING_DESCRYPTION_KEY = 0x04030201;

        private L1UpdateProvider m_updater;

        /// <summary>
        /// Stays -1 until a load or set succeeds; a missing or unreadable file keeps it at -1, so
        /// each IsNCPingUse call tries the load again.
        /// </summary>
        private int m_ncpingValue;

        public NCPingModule(L1UpdateProvider updater)
        {
            m_ncpingValue = -1;
            m_updater = updater;
        }

        public bool IsNCPingUse()
        {
            if(m_ncpingValue == -1)
            {
                LoadPing();
            }
            // Only exactly 1 counts as on; 0, -1 or any other decoded value reads as off.
            return m_ncpingValue == 1 ? true : false;
        }

        public void SetNCPing(bool isUsed)
        {
            m_ncpingValue = isUsed ? 1 : 0;

            // Both steps catch their own exceptions, so a failed registry write (for example
            // without rights to HKLM) still lets the file be saved.
            RegistPing();
            SavePing();
        }

        private void LoadPing()
        {
            try
            {
                FileInfo file = new FileInfo(m_updater.GetWorkingPath() + PING_FILE_NAME);
                if(file.Exists)
                {
                    FileStream fs = file.OpenRead();
                    byte[] bytes = new byte[4];
                    fs.Read(bytes, 0, 4);
                    // SavePing XORs with the same constant, and applying XOR twice cancels out, so
                    // this restores the value that was written.
                    m_ncpingValue = BitConverter.ToInt32(bytes, 0) ^ PING_DESCRYPTION_KEY;

                    fs.Close();
                }
                else
                {
                    m_ncpingValue = -1;
                }
            }
            catch(Exception e)
            {
                m_ncpingValue = -1;
                m_updater.PrintLog(e.Message);
            }
        }

        private void SavePing()
        {
            try
            {
                FileInfo file = new FileInfo(m_updater.GetWorkingPath() + PING_FILE_NAME);
                // Nothing is written while the value is unknown, so only SetNCPing with 0 or 1
                // produces the file.
                if(m_ncpingValue != -1)
                {
                    FileStream fs = file.OpenWrite();
                    fs.Write(BitConverter.GetBytes(m_ncpingValue ^ PING_DESCRYPTION_KEY), 0, 4);
                    fs.Close();
                }
            }
            catch(Exception e)
            {
                m_updater.PrintLog(e.Message);
            }
        }

        private void RegistPing()
        {
            try
            {
                RegistryKey lmKey = Registry.LocalMachine;
                const string BASE_KEY = "SOFTWARE\\Microsoft\\MSMQ\\Parameters\\";
                RegistryKey msQueueKey = lmKey.CreateSubKey(BASE_KEY);
                msQueueKey.SetValue("TCPNoDelay", m_ncpingValue, RegistryValueKind.DWord);
                msQueueKey.Close();

                RegistryKey generalInfoKey = lmKey.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\");
                string[] subKeys = generalInfoKey.GetSubKeyNames();
                // Only interfaces that have a DhcpDefaultGateway value get TcpAckFrequency, set to
                // the same 0 or 1 written as TCPNoDelay.
                foreach (string eachKey in subKeys)
                {
                    var interfaceKey = lmKey.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\" + eachKey);
                    if(interfaceKey.GetValue("DhcpDefaultGateway") != null)
                    {
                        interfaceKey.SetValue("TcpAckFrequency", m_ncpingValue, RegistryValueKind.DWord);
                        interfaceKey.Close();
                    }
                }
                generalInfoKey.Close();
            }
            catch (Exception e)
            {
                m_updater.PrintLog(e.Message);
            }
        }
    }
}
