namespace ElneRex.ViewModels
{
    /// <summary>Default sizes of the launcher's web browser dialogs.</summary>
    public static class ResourceWeb
    {
        public const int WebMainWidth = 1280;
        public const int WebMainHeight = 720;
        public const int WebWidth = 800;
        public const int WebHeight = 600;
    }
}
