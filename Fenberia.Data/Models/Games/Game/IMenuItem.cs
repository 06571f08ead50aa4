namespace Fenberia.Data.Models.Games.Game
{
    /// <summary>An entry of a game's menu box; entries of one type are checked together.</summary>
    public interface IMenuItem
    {
        string Type { get; }

        bool IsChecked { get; set; }

        /// <summary>True when the entry opens outside the launcher.</summary>
        bool IsMenuExternal { get; }

        bool IsSupport { get; }
    }
}
