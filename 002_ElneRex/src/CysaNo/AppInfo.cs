namespace CysaNo
{
    /// <summary>
    /// Facts about the running launcher; ExeFolder is the folder its executable starts from.
    /// </summary>
    public class AppInfo
    {
        public static AppInfo Current { get; } = new AppInfo();

        public string ExeFolder => System.AppContext.BaseDirectory;
    }
}
