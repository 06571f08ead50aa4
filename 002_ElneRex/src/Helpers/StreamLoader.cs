/*
 * Opens data files embedded as WPF resources, building pack URIs and passing them to
 * Application.GetResourceStream. Each method returns the resource stream, or null when no resource
 * info comes back, and the caller owns and disposes the stream.
 */
namespace ElneRex.Helpers
{
    using System;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using System.Windows.Resources;

    public static class StreamLoader
    {
        public static System.IO.Stream GetGameStream()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var path = "pack://application:,,,/" + assembly.GetName().Name + ";v" + assembly.GetName().Version.ToString() + ";component/Resources/Data/Game.dll";
            var uri = new Uri(path, UriKind.Absolute);

            StreamResourceInfo sri = Application.GetResourceStream(uri);

            if (sri == null)
            {
                return null;
            }

            return sri.Stream;
        }

        public static System.IO.Stream GetCommonNcStreamerSettingsStream()
        {
            // Without an assembly segment, this resolves against the application's main assembly
            // rather than the executing one.
            var path = @"pack://application:,,,/Resources/Data/config/Config.json";
            var uri = new Uri(path, UriKind.Absolute);

            StreamResourceInfo sri = Application.GetResourceStream(uri);

            if (sri == null)
            {
                return null;
            }

            return sri.Stream;
        }

        public static System.IO.Stream GetServiceRegionNcStreamerSettingsStream()
        {
            // Names the executing assembly but not its version.
            var path = "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Data/ServiceRegions/Default.json";
            var uri = new Uri(path, UriKind.Absolute);

            StreamResourceInfo sri = Application.GetResourceStream(uri);

            if (sri == null)
            {
                return null;
            }

            return sri.Stream;
        }
    }
}
