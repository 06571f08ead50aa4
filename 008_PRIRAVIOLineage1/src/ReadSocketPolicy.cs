using System.Threading;

namespace PRIRAVIO.Lineage1
{
    public class ReadSocketPolicy
    {
        private int m_suspendCount;
        private int m_continualSuspendCount;

        /// <summary>
        /// Counts every failed read; IsWaiting compares the continual count against its limit.
        /// </summary>
        public void Fail()
        {
            m_suspendCount ++;
            m_continualSuspendCount ++ ;
        }

        public bool IsWaiting(NetworkModule.DownloadMode currentState)
        {
            // Stops waiting at 60 or more failures (300 seconds / 5) or in download modes below 5;
            // otherwise sleeps 5 seconds per call.
            if (m_continualSuspendCount >= ToMinute(5) / 5 || (int)currentState < 5)
                return false;

            Thread.Sleep(ToMilisecond(5));
            return true;
        }

        private int ToMilisecond(int second)
        {
            return second * 1000;
        }

        private int ToMinute(int second)
        {
            return second * 60;
        }
    }
}
