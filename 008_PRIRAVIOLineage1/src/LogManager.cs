/*
 * Appends timestamped lines to L1Updater.log in the provider's working folder, opening and closing
 * the file for every line so that no handle is held between calls.
 */
using System;
using System.IO;
using System.Text;

namespace PRIRAVIO.Lineage1
{
    class LogManager
    {
        L1UpdateProvider m_updater;
        const string FILE_NAME = "L1Updater.log";
        FileStream m_fileStream;

        public LogManager(L1UpdateProvider updater)
        {
            m_updater = updater;
            m_fileStream = null;
        }

        public void PrintLine(string text)
        {
            try
            {
                OpenFile();
                DateTime nowTime = DateTime.Now;
                // Each line is the local time as yy/MM/dd HH:mm:ss in brackets, a tab, the text
                // and a bare LF, encoded as UTF-8.
                byte[] temp = new UTF8Encoding(true).GetBytes(string.Format("[{0:yy/MM/dd HH:mm:ss}]\t{1}\n", nowTime, text));
                m_fileStream.Write(temp, 0, temp.Length);
            }
            catch(Exception)
            {
                //pass - Logging에 실패하더라도 동작에 영향이 없도록 예외처리를 합니다.
            }
            finally
            {
                CloseFile();
            }
        }

        private void OpenFile()
        {
            string path = m_updater.GetWorkingPath() + FILE_NAME;
            // Append creates the file if it is missing, and the path follows the current working
            // path on every call.
            m_fileStream =  File.Open(path, FileMode.Append);
        }

        private void CloseFile()
        {
            if(m_fileStream != null)
            {
                m_fileStream.Close();
            }
        }
    }
}
