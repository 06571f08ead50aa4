using Fenberia.Data.Enums;
using AldeNo;
using MPlayerAgentRemoteNet;
using ElneRex.Common;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ElneRex.MPlayerAgent
{
    public class MPlayerAgentExecutor
    {
        public MPlayerAgentExecutor() { }

        static private readonly string _exeName = "elnerex.exe";

        static string GetAgentExePath()
        {
            string currentExeDir = AppDomain.CurrentDomain.BaseDirectory;
            return System.IO.Path.Combine(currentExeDir, _exeName);
        }

        static string EscapeArgument(string value)
        {
            return value == null ? value : value.Replace("\"", "\\\"");
        }

        public static bool Execute(
            string authNToken,
            int port,
            string cliGateHost,
            int cliGatePort) 
        {
#if DEBUG
            string gameTestUrl = "http://dev.gameclient.example/GameClient/Service.svc/Json/login";
#else
            string gameTestUrl = "https://gameclient.example/GameClient/Service.svc/Json/login";
#endif
            string arguments = string.Format(
                    "/a:\"{0}\" /p:{1} /c:\"{2}:{3}\" /u:\"{4}\"", 
                    EscapeArgument(authNToken), port, EscapeArgument(cliGateHost), cliGatePort, gameTestUrl);
            string nclauncherAgentPath = GetAgentExePath();

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = nclauncherAgentPath;
            info.Arguments = arguments;
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;

            try
            {
                Process.Start(info);
            }
            catch (Exception e)
            {
                Task.Run(() => {
                    Logger.Instance.Error($"{NCLauncherError.ExcutePlayerAgentFailed} {e.StackTrace}");
                });
                return false;
            }

            return true;
        }

    }
}
