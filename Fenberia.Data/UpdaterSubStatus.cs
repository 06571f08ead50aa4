namespace Fenberia.Data
{
    /// <summary>
    /// None, Prepare, Download, Verify and Install are consecutive: the updater advances through
    /// them by adding one.
    /// </summary>
    public enum UpdaterSubStatus
    {
        None = 0,
        Prepare = 1,
        Download = 2,
        Verify = 3,
        Install = 4,
        Finalize,
        Complete,
        End,
        Ready,
        Downloading,
        CheckUpdateInfo,
        CalculateTotalFileSize,
        CreateFileUpdateJobList,
        AddFileUpdateJob,
        RecoverFileCheck,
        FileCheckComplete,
        Paused,
        Cancelling,
        Cancelled,
        Interrupted,
        InstallError,
        FileCheckError,
        ErrorOccurred,
        Error,
        Hang,
        Connecting,
        FileDownloading,
        FileDownloaded,
        PatchFileDownloaded,
        PatchUpdateStarted,
        PatchUpdating,
        PatchUpdated,
        Checked,
        FileUpdatedFinish,
        DataUpdating,
        DataUpdatingStarted,
        SpeedTestStarted,
        SpeedTestFinished,
        NotPatchable
    }
}
