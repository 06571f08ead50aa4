/*
 * Pairs a game id with a region code in a plain settable holder that has a public parameterless
 * constructor.
 */
namespace ElneRex.Settings
{
    public class GameRegionSetting
    {
        private string _gameId;
        private string _gameRegionCode;

        public GameRegionSetting(){ }

        public string GameId
        {
            get { return _gameId; }
            set { _gameId = value; }
        }

        public string GameRegionCode
        {
            get { return _gameRegionCode; }
            set { _gameRegionCode = value; }
        }
    }
}
