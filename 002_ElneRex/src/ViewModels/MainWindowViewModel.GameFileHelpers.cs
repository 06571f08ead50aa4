/*
 * Helpers for the main window view model that check a second authentication, log an exit event,
 * find locally changed game files, delete listed game files and build UI callbacks. HasFileChanges
 * reads the game's update map, keeps the entries that carry a hash, and compares each file's SHA-1
 * with that hash, stopping at the first mismatch. DeleteGameFiles walks the game's delete list,
 * using IsInsideDirectory to keep every removal under InstallPath. The three action getters wrap
 * refresh, navigation retry and work cancellation as parameterless delegates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models.Update;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MessageBox = System.Windows.MessageBox;
using CommonServiceLocator;
using Microsoft.Win32;
using ElneRex.Models;
using ElneRex.Services;
using Newtonsoft.Json;
using NP.Sdk;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        #region Helpers

        /// <summary>
        /// The returned task comes straight from the SecondaryAuthController service, which is
        /// looked up on each call.
        /// </summary>
        private Task<bool> VerifySecondaryAuthAsync(string message)
        {
            return this.GetService<SecondaryAuthController>().AuthenticateAsync(message);
        }

        /// <summary>
        /// Only writes one log line, using KeyValuePair's "[key, value]" text, so a game id of
        /// "abc" logs "EXIT [gameCode, abc]". Game must not be null.
        /// </summary>
        private void SaveGameLaunchParameters(Game game)
        {
            var eventName = "EXIT";
            var args = new KeyValuePair<string, string>[1];
            args[0] = new KeyValuePair<string, string>("gameCode", game.GameId);

            LogService.WriteLine("{0} {1}", eventName, string.Join(",", args));
        }

        private static bool HasFileChanges(Game game)
        {
            if (game == null)
                return false;

            if (string.IsNullOrEmpty(game.InstallPath))
                return false;

            // Keyed by full path, so a file listed twice in the map is hashed once, against the
            // first hash seen.
            var files = new Dictionary<string, string>();
            var mapPath = Path.Combine(game.InstallPath, string.Concat("update_", game.GameId, ".map"));
            if (!File.Exists(mapPath))
                return false;

            var fileInfoMap = new FileInfoMap();
            fileInfoMap.ParseInfoMap(mapPath);

            foreach (var pair in fileInfoMap.GetList().FindAll(IsUpdateFileMatch))
            {
                // Joined with a backslash rather than Path.Combine, so a map file name is always
                // taken as relative to InstallPath.
                var filePath = string.Concat(game.InstallPath, "\\", pair.Value.FileName);
                if (!files.ContainsKey(filePath))
                    files.Add(filePath, pair.Value.FileHash);
            }

            foreach (var file in files)
            {
                // A file missing on disk also counts as changed, because IsFileUnchanged returns
                // false for it.
                if (!IsFileUnchanged(file))
                {
                    Trace.WriteLine(string.Concat("Modified file: ", file.Key));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the files and folders listed in DeleteFileInfo under InstallPath. Errors are
        /// logged and never leave this method; with throwable true the whole list is tried once
        /// more.
        /// </summary>
        private void DeleteGameFiles(Game game, bool throwable = true)
        {
            try
            {
                // This throws inside the try, so a null game is only logged, and with throwable
                // true it is logged a second time by the retry.
                if (game == null)
                    throw new InvalidOperationException("Current game is not set.");

                if (game.DeleteFileInfo != null)
                {
                    foreach (var item in game.DeleteFileInfo)
                    {
                        var fileInfoType = item.DeleteInfoType;
                        if (fileInfoType == Fenberia.Data.Models.Games.Game.DeleteInfoType.File)
                        {
                            var filePath = Path.Combine(game.InstallPath, item.DeleteInfoName);
                            // Entries whose combined path resolves outside InstallPath, through
                            // ".." or an absolute name, are logged and skipped rather than
                            // deleted.
                            if (!IsInsideDirectory(game.InstallPath, filePath))
                            {
                                AldeNo.Logger.Instance.Error(string.Concat("Skipped delete entry outside install dir: ", item.DeleteInfoName));
                                continue;
                            }

                            if (!File.Exists(filePath))
                                continue;

                            // Read-only files make File.Delete throw, so their attributes are
                            // reset first.
                            File.SetAttributes(filePath, FileAttributes.Normal);
                            File.Delete(filePath);
                        }
                        else if (fileInfoType == Fenberia.Data.Models.Games.Game.DeleteInfoType.Directory)
                        {
                            var directoryPath = Path.Combine(game.InstallPath, item.DeleteInfoName);
                            if (!IsInsideDirectory(game.InstallPath, directoryPath))
                            {
                                AldeNo.Logger.Instance.Error(string.Concat("Skipped delete entry outside install dir: ", item.DeleteInfoName));
                                continue;
                            }

                            if (!Directory.Exists(directoryPath))
                                continue;

                            // Only method_*.dat files directly in the folder have their attributes
                            // reset before the recursive delete.
                            var paths = new DirectoryInfo(directoryPath).GetFiles("method_*.dat", SearchOption.TopDirectoryOnly);

                            for (int i = 0; i < paths.Length; i += 1)
                            {
                                paths[i].Attributes = FileAttributes.Normal;
                            }

                            Directory.Delete(directoryPath, true);
                        }
                        else { AldeNo.Logger.Instance.Error("will not come here"); }
                    }
                }
            }
            catch (Exception ex)
            {
                AldeNo.Logger.Instance.Error(ex);

                if (throwable)
                {
                    // The retry walks the whole list again; entries already removed are passed
                    // over by the Exists checks, and a second failure is only logged.
                    DeleteGameFiles(game, false);
                }
            }
        }

        /// <summary>
        /// Both paths are resolved with GetFullPath, so ".." parts and absolute names are compared
        /// in their final form.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            // The trailing separator stops a sibling such as C:\Games\x from matching the root
            // C:\Game. It also means the root itself fails: an empty entry name resolves to
            // C:\Game, which does not start with C:\Game\.
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Files the map gives a hash for are checked.</summary>
        private static bool IsUpdateFileMatch(KeyValuePair<string, Fenberia.Data.Models.Update.FileInfo> pair)
        {
            return !string.IsNullOrEmpty(pair.Value?.FileHash);
        }

        /// <summary>A file is unchanged when it exists and its SHA-1 is the hash the map gives.</summary>
        private static bool IsFileUnchanged(KeyValuePair<string, string> file)
        {
            if (!File.Exists(file.Key))
                return false;

            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            using (var stream = File.OpenRead(file.Key))
            {
                // The hash becomes 40 uppercase hex digits without dashes; the comparison ignores
                // case, so the map's hash may be in either case.
                var hash = BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, file.Value, StringComparison.OrdinalIgnoreCase);
            }
        }

        private Action GetRefreshAction()
        {
            // The delegate is bound to RefreshBrowser on this instance.
            return new Action(RefreshBrowser);
        }

        private Action GetRetryAction()
        {
            // The task NavigateAsync returns is discarded, so the caller does not wait for
            // navigation to finish.
            return new Action(() => NavigateAsync());
        }

        private Action GetCancelAction()
        {
            // SelectedGame is read when the action runs, not when it is created; with no
            // selection, a null id is passed.
            return new Action(() => Helpers.GameWorkManager.Instance.CancelGameWorkAsync(SelectedGame?.GameId, false));
        }

        #endregion Helpers
    }
}
