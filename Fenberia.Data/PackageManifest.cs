namespace Fenberia.Data
{
    /// <summary>The package_manifest.json in an installed game's folder: the name of the game it holds.</summary>
    public class PackageManifest
    {
        public string Name { get; set; }
    }
}
