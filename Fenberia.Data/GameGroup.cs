using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Fenberia.Data
{
    /// <summary>
    /// Games shown as one entry of the launcher's game list (the editions or regions of one
    /// title), with the game currently selected in it.
    /// </summary>
    public class GameGroup : INotifyPropertyChanged
    {
        public static readonly IList<GameGroup> EmptyList = new List<GameGroup>().AsReadOnly();

        private IList<Game> games = new List<Game>();
        private Game selectedGame;
        private string selectedGameCode;
        private bool isSelected;
        private bool isPlayable;
        private string lastGamePath;

        public string Key { get; set; }

        public string Name { get; set; }

        public ServiceRegion ServiceRegion { get; set; }

        public Theme Theme { get; set; }

        public string BackgroundImage { get; set; }

        public string CardImage { get; set; }

        public string DescriptionImage { get; set; }

        public IList<Game> Games
        {
            get => games;
            set => Set(ref games, value ?? new List<Game>());
        }

        /// <summary>The games of the group, under the name some callers read them by.</summary>
        [JsonIgnore]
        public IList<Game> GameList => Games;

        /// <summary>The group's main game, shown when nothing else is selected.</summary>
        [JsonIgnore]
        public Game MainGame { get; set; }

        [JsonIgnore]
        public Game DisplayGame { get; set; }

        [JsonIgnore]
        public Game SelectedGame
        {
            get => selectedGame;
            set
            {
                if (Set(ref selectedGame, value))
                {
                    OnPropertyChanged(nameof(Game));
                    OnPropertyChanged(nameof(CurrentGame));
                }
            }
        }

        /// <summary>The selected game, under the names some callers read it by.</summary>
        [JsonIgnore]
        public Game Game
        {
            get => SelectedGame;
            set => SelectedGame = value;
        }

        [JsonIgnore]
        public Game CurrentGame
        {
            get => SelectedGame;
            set => SelectedGame = value;
        }

        [JsonIgnore]
        public string SelectedGameCode
        {
            get => selectedGameCode;
            set => Set(ref selectedGameCode, value);
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        [JsonIgnore]
        public bool IsPlayable
        {
            get => isPlayable;
            set => Set(ref isPlayable, value);
        }

        /// <summary>Install path of the game last run from this group.</summary>
        [JsonIgnore]
        public string LastGamePath
        {
            get => lastGamePath;
            set => Set(ref lastGamePath, value);
        }

        /// <summary>The main game, else the first game of the group; null for an empty group.</summary>
        public Game GetDefaultGame() => MainGame ?? Games.FirstOrDefault();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
