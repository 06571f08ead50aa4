namespace Fenberia.Data
{
    /// <summary>The look of the launcher or of a game group.</summary>
    public class Theme
    {
        public string Name { get; set; }

        public string BackgroundUrl { get; set; }
    }
}
