/*
 * Checks that game groups and games can be fetched before the launcher proceeds, returning false
 * if either fetch yields null. Groups are fetched first: null shows an alert, and an empty list
 * ends the check early. Each game without an equal group is then routed into LoadedGames or
 * DataManager.Games.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Configuration;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Views;
using ElneRex.Collections;
using Fenberia.Platform;
using Fenberia.Infrastructure.Utilities;
using Fenberia.Platform.PackageGeneration;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Infrastructure.Messages;
using Fenberia.Data.Models.NPData;
using Newtonsoft.Json.Linq;
using cef = Fenberia.Platform.Browser.CefSharp;
using ElneRex.Windows.ViewModels;
using CefSharp;
using Microsoft.ApplicationInsights;
using Fenberia.Platform.Downloader;
using Fenberia.Platform.ThirdPartySignIn;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Fenberia.Platform.Utilities;

namespace ElneRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        async Task<bool> ValidateLauncherData()
        {
            // The second flag is true only when the enable_extended_apiv2 setting is exactly "1".
            var groups = await DataManager.GetGameGroupsAsync(true, (ConfigurationManager.AppSettings["enable_extended_apiv2"] == "1"));
            if (groups == null)
            {
                ShowAlertWindow();
                return false;
            }

            // No groups means nothing is loaded, yet validation still passes.
            if (!groups.Any()) return true;

            var games = await DataManager.GetGamesAsync();
            // Unlike a null group list, a null game list shows no alert.
            if (games == null) return false;

            foreach (Game g in games)
            {
                var group = groups.FirstOrDefault(gp => gp == g);
                if (group != null)
                {
                    continue;
                }

                // Games with NONE scope are dropped.
                if (g.NetworkScope != NetworkScope.NONE)
                {
                    // Other games go into DataManager.Games under the Guid parsed from the
                    // CysaNoGUID setting.
                    if(g.SupportsLauncherVersioning)
                        LoadedGames.Add(g);
                    else
                        DataManager.Games.Add(Guid.Parse(ConfigurationManager.AppSettings["CysaNoGUID"].ToString()), g);
                }
            }

            return true;
        }
    }
}
