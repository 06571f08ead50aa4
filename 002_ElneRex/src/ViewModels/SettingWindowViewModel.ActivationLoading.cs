/*
 * Loads the activation list on a background thread and then either fills the view state from it or
 * reports an empty status. Both methods follow the same path: they set a loading status, await the
 * fetch, and then branch on whether any activations came back.
 */
using Fenberia.Controls;
using Fenberia.Controls.ResourceCollections;
using Fenberia.Data.Models;
using CommonServiceLocator;
using MvvmDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Because it is async void, callers cannot await it or see when the fields are set.
        /// </summary>
        public async void Init()
        {
            UpdateMicrophoneStatus(ChangeState.Loading);

            List<CommonData> activations = null;
            // After the await, execution resumes on the caller's synchronization context.
            await Task.Run(() =>
            {
                 activations  = AppDataManager.Instance.Activations.ToList();
            });
            if (activations.Count > 0)
            {
                LanguageResources = new LanguageResourceCollection
                {
                    new CommonData { Code = "l-ZH", Name = "" }
                };
                // Games.First throws if Games holds no entries, even when activations is
                // non-empty.
                SelectedGame = Games.First();
                microphoneStatus = ChangeState.Loaded;
                TitleInfo = string.Empty;
            }
            else
            {
                UpdateMicrophoneStatus(ChangeState.Empty);
            }
        }

        public async void AutoNG()
        {
            UpdateWebcamStatus(ChangeState.Loading);
            List<CommonData> activations = null;
            await Task.Run(() =>
            {
                activations = AppDataManager.Instance.Activations;
            });
            if (activations.Count > 0)
            {
                Games = activations;
                // Prefers the entry flagged as last launched, else the first; activations is
                // non-empty here, so First cannot throw.
                SelectedGame = Games.FirstOrDefault(r => r.isLastLaunch == true) ?? Games.First();
                languageChangeState = ChangeState.Loaded;
                TitleInfo = string.Empty;
            }
            else
            {
                UpdateWebcamStatus(ChangeState.Empty);
            }
        }
    }
}
