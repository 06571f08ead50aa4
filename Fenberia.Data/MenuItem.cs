using System.ComponentModel;
using System.Runtime.CompilerServices;
using Fenberia.Data.Models.Games.Game;
using Newtonsoft.Json;

namespace Fenberia.Data
{
    /// <summary>A menu entry of a game: a web page the launcher shows or opens outside.</summary>
    public class MenuItem : IMenuItem, INotifyPropertyChanged
    {
        private bool isChecked;
        private bool isSelected;

        public string Type { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public bool IsMenuExternal { get; set; }

        public bool IsSupport { get; set; }

        [JsonIgnore]
        public bool IsChecked
        {
            get => isChecked;
            set => Set(ref isChecked, value);
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
