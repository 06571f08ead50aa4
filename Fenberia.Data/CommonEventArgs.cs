using System;

namespace Fenberia.Data
{
    /// <summary>
    /// A general updater notification; what Params holds depends on What.
    /// </summary>
    public class CommonEventArgs : EventArgs
    {
        public CommonParameterType What { get; set; }
        public object Params { get; set; }
        public string GameId { get; set; }
    }

    public enum CommonParameterType
    {
        GameStart,
        Progress,
        Preparation,
        PreparationProgress,
        FileCheckProgress,
        SaveFileInfoMap,
        ShowProgressIndicatorCommonParameter,
        UpdateProgressCommonParameter,
        CanPlayGameCommonParameter,
        None,
        Language,
        Ready,
        Completed,
        UpdateCompleted,
        UpdateError,
        NewServerSsr,
        GameUpdateEndError,
        CommonParamaeterTypeUnknown,
        CommonParameterTypeNew,
        CommonParameterTypeCancelled
    }
}
