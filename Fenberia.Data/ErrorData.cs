using System;

namespace Fenberia.Data
{
    /// <summary>
    /// An error an updater reports, with the game and activity it happened in.
    /// </summary>
    public class ErrorData : EventArgs
    {
        public ErrorType Type { get; set; }
        public string ErrorType { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorDetailMsg { get; set; }
        public Exception ExceptionInfo { get; set; }
        public string ActivityId { get; set; }
        public Game Game { get; set; }
        public long UserId { get; set; }
        public string Info { get; set; }
        public string Reason { get; set; }
        public UpdaterStatus UpdaterStatus { get; set; }
    }
}
