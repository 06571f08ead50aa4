namespace Fenberia.Data.Models.Update
{
    public enum UpdateMode
    {
        None,
        US4,
        DirectUpdate,
        SequentialUpdate,
        LevelUpdate,
        SeparateUpdate,
        FileCheckUpdate,
        LanguagePackageUpdate,
        CheckedWithServer,
        CheckedWithLocal
    }

    /// <summary>
    /// Which info argument a key/value list came from. Some kinds name the same list: the level
    /// update argument carries the "use"/"total" of levels and the repository rule, and the
    /// language pack argument lists each locale's pack file.
    /// </summary>
    public enum GameInfoKind
    {
        PostPage,
        GameLanguage,
        GameLanguagePak,
        LanguagePackageFilesHash = GameLanguagePak,
        GameLevelUpdate,
        Levels = GameLevelUpdate,
        RepositoryRule = GameLevelUpdate,
        InGameLangPackUseFlag = GameLevelUpdate,
        MailTemplate
    }

    /// <summary>
    /// How a file of an update list is brought in: a full packed file, a delta against the old
    /// file (Changed, also called Patch), or a removal.
    /// </summary>
    public enum UpdateFileType
    {
        None,
        Normal,
        Add,
        AddNew,
        Full,
        Changed,
        Patch = Changed,
        Modified,
        Removed
    }

    /// <summary>
    /// The kind of a patch map entry: a full file (Add), a delta (Patch), or a separately
    /// downloaded level.
    /// </summary>
    public enum UpdateFileLevel
    {
        None = 0,
        Add = 1,
        Patch = 2,
        LEVEL_3 = 3,
        LEVEL_5 = 5
    }

    public enum FileInfoMapError
    {
        Success = 0,
        SUCCESS = Success,
        None = Success,
        NoError = Success,
        NotFoundError,
        FileNotFound,
        InvalidFormat
    }

    /// <summary>
    /// Keys of UpdateInfo.UpdateInfoMap besides the file levels (1 and up).
    /// </summary>
    public enum UpdateInfoType
    {
        RemovedInfoType = 0,
        NormalInfoType = 1
    }

    public enum InstallerDownloadType
    {
        NCUpdate = 0,
        KamuseXML = 1
    }

    public enum UpdateErrorCode
    {
        None = 0,
        InvalidArgument = 1,
        FileNotFound = 2,
        LocalFileInfomationIOEixst = 3,
        CannotFindMatchedFileName = 4,
        CanNotDecompress = 5,
        CanNotMakeVcDiff = 6,
        CanNotParallelDownload = 7,
        FileInfoMapMismatch = 11,
        DownloadFile = 18,
        EmptyFile = 23
    }

    public enum UpdateErrorType
    {
        None = 0,
        InvalidArgument = 1,
        FileNotFound = 2,
        AccessDenied = 8,
        DiskFull = 9,
        UnknownArgument = 11,
        SetupDownloader = 20,
        KamuseSDK = 21,
        EmptyFile = 23
    }
}
