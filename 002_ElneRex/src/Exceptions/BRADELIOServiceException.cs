/*
 * Passes an ErrorResult to the AnalyticsEvent base and adds no members of its own.
 */
using Core;
using Fenberia.Data.Models.NPData;

namespace ElneRex.Exceptions
{
    public class BRADELIOServiceException : AnalyticsEvent
    {
        public BRADELIOServiceException(ErrorResult error)
            : base(error)
        {

        }
    }
}
