/*
 * Reads the streamer settings and the launcher's runtime state, turns them into JSON fragments and
 * a command line, and starts the external streamer executable. GetSourcesJson, GetTagIdsJson and
 * GetNCStreamerExePath each read Automation.BDK.GetNCStreamerSettings() and return an empty string
 * when it yields null. Execute gathers user, console, launcher, environment, window and capture
 * values. It nests the capture values into one JSON object and escapes its quotes. It resolves the
 * executable through GetNCStreamerExePath, then logs and launches the process.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Fenberia.Data.Models.NcStreamer;
using Newtonsoft.Json;
using RestSharp;

namespace ElneRex.NCStreamer
{
    public static class NCStreamerExecutor
    {
        /// <summary>
        /// Null, empty or whitespace input comes back unchanged. Otherwise each
        /// Constants.DOUBLE_QUOTE becomes three double-quote characters, so a JSON text can sit
        /// inside one quoted argument.
        /// </summary>
        public static string EscapeJsonForCommandlineArg(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }

            return json.Replace(Constants.DOUBLE_QUOTE, "\"\"\"");
        }

        /// <summary>
        /// Maps each source to an object holding only its GameId under Name. Two sources with
        /// GameIds A and B give {"Sources":[{"Name":"A"},{"Name":"B"}]}, and an empty Sources list
        /// gives an empty array.
        /// </summary>
        public static string GetSourcesJson()
        {
            var sources = Automation.BDK.GetNCStreamerSettings()?.Sources;
            if (sources == null)
            {
                return string.Empty;
            }

            return JsonConvert.SerializeObject(new { Sources = sources.Select(s => new { Name = s.GameId }).ToList<object>() });
        }

        public static string GetTagIdsJson()
        {
            var sources = Automation.BDK.GetNCStreamerSettings()?.Sources;
            if (sources == null)
            {
                return string.Empty;
            }

            var jo = new JsonObject();
            foreach (var source in sources)
            {
                // Sources lacking either id are skipped, so only complete GameId-to-TagId pairs
                // reach the map.
                if (!string.IsNullOrWhiteSpace(source.GameId) && !string.IsNullOrWhiteSpace(source.TagId))
                {
                    jo.Add(source.GameId, source.TagId);
                }
            }

            // The map is wrapped under a smartTags key only when its count exceeds
            // Constants.INT_0. Otherwise the result is an empty string, as when settings are
            // missing.
            if (jo.Count > Constants.INT_0)
            {
                var joEx = new JsonObject();
                joEx.Add("smartTags", jo);
                return joEx.ToString();
            }

            return string.Empty;
        }

        public static string GetNCStreamerExePath()
        {
            var nsSettings = Automation.BDK.GetNCStreamerSettings();
            if (nsSettings == null)
            {
                return string.Empty;
            }

            // Forward slashes in InstallDirectory are turned into backslashes before joining it to
            // the GetCysaNoRoot directory. If InstallDirectory is rooted, Path.Combine returns it
            // alone.
            return Path.Combine(Utilities.GetCysaNoRoot(), nsSettings.InstallDirectory.Replace(Constants.FORWARD_SLASH, Constants.BACK_SLASH));
        }

        /// <summary>
        /// designatedUser is concatenated into the arguments as given, unlike the user id and
        /// device info, which pass through Utilities.ToArgumentValue.
        /// </summary>
        public static void Execute(string designatedUser)
        {
            bool isTrueConsole = Automation.BDK.GetIsTrueConsoleApp();
            // Produces "true" or "false" in lower case.
            string trueConsole = isTrueConsole.ToString().ToLower();
            string userId = Utilities.ToArgumentValue(Automation.BDK.GetUserId());
            string launcherPath = Utilities.EscapeForwardSlash(Utilities.GetCysaNoRoot());
            string launcherVersion = Utilities.EscapeForwardSlash(Memory.Instance.LauncherVersionToServer);

            string environment;
            switch (Memory.Instance.ApplicationType)
            {
                case ApplicationType.Preprod:
                    environment = Constants.NC_STREAMER_ENV_PREPROD;
                    break;
                case ApplicationType.Stage:
                    environment = Constants.NC_STREAMER_ENV_STAGE;
                    break;
                // Any application type other than Preprod or Stage selects the production
                // environment.
                default:
                    environment = Constants.NC_STREAMER_ENV_PROD;
                    break;
            }

            // The main window's rectangle supplies the video position and size objects nested
            // below.
            Rect mainWindowRect = Utilities.GetMainWindowRect();

            var position = new JsonObject();
            position.Add(Constants.JSON_KEY_X, mainWindowRect.X);
            position.Add(Constants.JSON_KEY_Y, mainWindowRect.Y);

            var size = new JsonObject();
            size.Add(Constants.JSON_KEY_WIDTH, mainWindowRect.Width);
            size.Add(Constants.JSON_KEY_HEIGHT, mainWindowRect.Height);

            var border = new JsonObject();
            // Each enabled flag is true only when its mode equals the matching ON constant; any
            // other mode value gives false.
            border.Add(Constants.JSON_KEY_ENABLED, Memory.Instance.NCStreamerBorderMode == Constants.NC_STREAMER_BORDER_MODE_ON);
            border.Add(Constants.JSON_KEY_BORDER_THICKNESS, Memory.Instance.NCStreamerBorderThickness);
            border.Add(Constants.JSON_KEY_BORDER_COLOR, Memory.Instance.NCStreamerBorderColor);

            var video = new JsonObject();
            video.Add(Constants.JSON_KEY_ENABLED, Memory.Instance.NCStreamerVideoMode == Constants.NC_STREAMER_VIDEO_MODE_ON);
            video.Add(Constants.JSON_KEY_DEVICE_NAME, Memory.Instance.NCStreamerVideoDeviceName);
            video.Add(Constants.JSON_KEY_POSITION, position);
            video.Add(Constants.JSON_KEY_SIZE, size);
            video.Add(Constants.JSON_KEY_BORDER, border);

            var audio = new JsonObject();
            audio.Add(Constants.JSON_KEY_ENABLED, Memory.Instance.NCStreamerAudioMode == Constants.NC_STREAMER_AUDIO_MODE_ON);

            var captureSettings = new JsonObject();
            captureSettings.Add(Constants.JSON_KEY_VIDEO, video);
            captureSettings.Add(Constants.JSON_KEY_AUDIO, audio);

            // Applies the same quote tripling as EscapeJsonForCommandlineArg, but without its
            // whitespace check.
            string captureSettingsJson = JsonConvert.SerializeObject(captureSettings).Replace(Constants.DOUBLE_QUOTE, "\"\"\"");

            string exePath = GetNCStreamerExePath();
            // The file name is made absolute, while the working directory comes from the directory
            // part of the unresolved path.
            string fileName = Path.GetFullPath(exePath);
            string workingDirectory = Path.GetDirectoryName(exePath);

            // Pieces are joined in this exact order with no separators added here. Spacing and
            // quoting between values depend entirely on the prefix constants and the closing
            // Constants.DOUBLE_QUOTE.
            string commandLine = string.Concat(new[]
            {
                Constants.NC_STREAMER_COMMAND_LINE_ARG_USER_ID,
                userId,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_DEVICE_INFO,
                Utilities.ToArgumentValue(Memory.Instance.DeviceInfo),
                Constants.NC_STREAMER_COMMAND_LINE_ARG_CAST_USER_ID,
                designatedUser,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_TRUE_CONSOLE,
                trueConsole,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_LAUNCHER_PATH,
                launcherPath,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_ENV,
                environment,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_LAUNCHER_ARGS,
                captureSettingsJson,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_LAUNCHER_VERSION,
                launcherVersion,
                Constants.NC_STREAMER_COMMAND_LINE_ARG_SETTINGS_PATH,
                Automation.BDK.GetNCStreamerSettingsPath(),
                Constants.DOUBLE_QUOTE
            });

            var info = new ProcessStartInfo(fileName, commandLine);
            info.WorkingDirectory = workingDirectory;

            // The full command line is logged before launch.
            NCStreamerLog.Instance.Info(Constants.LOG_MSG_PREFIX_EXECUTABLE + exePath + Constants.LOG_MSG_PREFIX_ARGS + commandLine);
            NCStreamerLog.WriteTrace(Constants.LOG_MSG_NC_STREAMER_STARTING);
            NCStreamerLog.WriteEvent(Constants.LOG_MSG_NC_STREAMER_STARTED);

            // Process.Start launches the streamer without waiting, so Execute returns as soon as
            // the process is started.
            Process exeProcess = Process.Start(info);
        }
    }
}
