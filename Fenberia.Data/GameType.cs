namespace Fenberia.Data
{
    /// <summary>The kind of a game (Game.GameType): 0 a game patched per language; an Interlink
    /// game's install folder holds a package_manifest.json naming it.</summary>
    public enum GameType
    {
        Default,
        Interlink
    }
}
