namespace ElneRex.Models.Generic
{
    /// <summary>
    /// Kinds of faults the launcher reports to its telemetry.
    /// </summary>
    public enum IssueReportType
    {
        RequestHandler_Exception
    }
}
