namespace Fenberia.Data
{
    /// <summary>Pages named by the launcher data.</summary>
    public class LauncherUrlSettings
    {
        public string HomeUrl { get; set; }
    }
}
