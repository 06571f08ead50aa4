/*
 * A mutable holder for an app id and an in-progress flag; it has no logic, so callers set and
 * clear IsProcessing themselves.
 */
namespace ElneRex.Models.MPlayer
{
    public class StartGameProcess
    {
        private string _appId;
        private bool _isProcessing;

        public StartGameProcess()
        {
        }

        public string AppId
        {
            get { return this._appId; }
            set { this._appId = value; }
        }

        public bool IsProcessing
        {
            get { return this._isProcessing; }
            set { this._isProcessing = value; }
        }
    }
}
