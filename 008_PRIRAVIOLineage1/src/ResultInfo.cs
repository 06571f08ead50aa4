/*
 * Collects error records for an update run and logs each one through the updater as it is added.
 * Records stay in insertion order, so the last one added is the latest error. Reset empties the
 * list between runs.
 */
using System;
using System.Collections;

namespace PRIRAVIO.Lineage1
{
    public enum ExceptionLevel
    {
        INFO,
        WARNING,
        ERROR
    }

    public enum ExceptionCode
    {
        NONE,
        CONNECTION_FAILURE_NOT_FOUND_HOST,                  // 접속을 실패했습니다.( 서버주소 틀림 )
        CONNECTION_FAILURE_UPDATED_IS_NOT_ABLABLE,          // 접속을 실패했습니다.
        DISCONNECTION_FROM_UPDATED,                         // 서버와의 접속이 끊겼습니다.
        FAIL_TO_DECOMPRESS_FILE,                            // 파일 압축 해제의 실패
        INVALID_DOWNLOAD_STATE,
        FAIL_TO_CREATE_PATH,
        FAIL_TO_DELETE_FILE,                                // 파일 삭세에 실패했습니다.
        INVALID_FILE_SIZE,                                  // 파일 사이즈가 틀립니다.
        FAIL_TO_WRITE_TIMESTAMP_FILE,
        FAIL_TO_READ_LOCAL_FILE,                            // 파일을 읽는데 에러가 발생했습니다.
        MISMATCH_PROTOCOL,                                  // 프로토콜이 일치 하지 않습니다.
        INVALID_PATH,
        EXCEED_FILE_NAME,                                   // 파일명 길이를 초과함.
        FAIL_TO_PACK,                                       // 패킹 실패
        PACKING_LIBRARY_INTERNAL_ERROR,                     // 패킹 라이브러리 내부 에러 발생
    }

    public class ResultInfo
    {
        /// <summary>
        /// A shared sentinel that GetLastError returns when no record exists, so callers get this
        /// object instead of null.
        /// </summary>
        public static ExceptionInfo NONE_EXCEPTION = new ExceptionInfo(ExceptionLevel.INFO, ExceptionCode.NONE, "");

        private L1UpdateProvider m_updater;
        private ArrayList m_exceptionList = new ArrayList();

        public ResultInfo(L1UpdateProvider updater)
        {
            m_updater = updater;
        }

        public void AddException(ExceptionLevel level, ExceptionCode code, string message)
        {
            m_exceptionList.Add(new ExceptionInfo(level, code, message));
            // For code FAIL_TO_PACK with message "x", this logs "<FAIL_TO_PACK> x".
            m_updater.PrintLog(String.Format("<{0}> {1}", code.ToString(), message));
        }

        public void Reset()
        {
            m_exceptionList.Clear();
        }

        public ExceptionInfo GetLastError()
        {
            if (m_exceptionList.Count == 0)
                return NONE_EXCEPTION;

            // The list only ever holds ExceptionInfo objects, so the as-cast yields the newest
            // record.
            return m_exceptionList[m_exceptionList.Count - 1] as ExceptionInfo;
        }

        public ArrayList GetErrors()
        {
            // Returns the live list rather than a copy, so later AddException or Reset calls
            // change what the caller holds.
            return m_exceptionList;
        }
    }

    /// <summary>
    /// An immutable record: its fields are set only in the constructor and are exposed through
    /// getters.
    /// </summary>
    public class ExceptionInfo
    {
        private ExceptionLevel m_level;
        private ExceptionCode m_code;
        private string m_message;

        public ExceptionInfo(ExceptionLevel level, ExceptionCode code, string message)
        {
            m_level = level;
            m_code = code;
            m_message = message;
        }

        public ExceptionLevel GetLevel()
        {
            return m_level;
        }

        public ExceptionCode GetCode()
        {
            return m_code;
        }

        public string GetMessage()
        {
            return m_message;
        }
    }
}
