using System;
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// メインウィンドウビューモデル
    /// </summary>
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Runs as async void, so an exception after the first await is not returned to the caller;
        /// every guard below ends the whole flow with a bare return.
        /// </summary>
        public async void ExecuteWhenLaunchingGame()
        {
            SingletonHolder0853.Call(DuskyFerry.Invoke(), EmbeddedStrings.ReadString(44592));

            // ゲーム情報を得る
            Game game = InstanceHolder1067.Call(InstanceHolder972.Invoke(this));
            // Each check is awaited in order, and the first failure stops before any dialog
            // appears.
            if (!await SingletonHolder0214.Invoke(game))
            {
                return;
            }

            if (await InstanceHolder147.Call(InstanceHolder89.Invoke()))
            {
                return;
            }

            // The same lookup is repeated later to attach it to the work, so a null here must stop
            // the flow.
            if (SharedHolder030.Call(game) == null)
            {
                return;
            }

            if (await InstanceHolder792.Invoke(game))
            {
                return;
            }

            ServiceRegion region = InstanceHolder313.Call(Holder1103.Invoke());
            string first = SingletonHolder0173.Call(Holder132.Invoke());
            string second = IvoryQuarry.Call(InstanceHolder1067.Call(SingletonHolder0814.Call(Holder1103.Invoke())));
            // The first dialog is shown only when this condition holds; otherwise only the second
            // confirmation is asked.
            if (SingletonHolder78.Invoke(GlossySaddle.Invoke(region, first, second)))
            {
                SingletonHolder0853.Call(DuskyFerry.Invoke(), EmbeddedStrings.ReadString(44677));
                bool? accepted = await InstanceHolder1424.Invoke(SingletonHolder1314.Invoke(FirstDialogFactory.Create()), null, ViewHolder.CurrentView);
                // Closing or cancelling yields false or null, and both count as refusal.
                if (accepted != true)
                {
                    return;
                }
            }

            SingletonHolder0853.Call(DuskyFerry.Invoke(), EmbeddedStrings.ReadString(44762));
            bool? confirmed = await InstanceHolder1424.Invoke(SingletonHolder1314.Invoke(SecondDialogFactory.Create()), null, ViewHolder.CurrentView);
            if (confirmed != true)
            {
                return;
            }

            GameWork work = Holder07.Invoke();
            IvoryHarbor.Call(work, SharedHolder030.Call(game));
            // Both status slots are filled after creation, so the array length must cover both
            // indices.
            UpdaterStatus[] statuses = UpdaterStatusArrayFactory.CreateArray(ResourceReader.ReadInt32(13056));
            statuses[ResourceReader.ReadInt32(13060)] = (UpdaterStatus)ResourceReader.ReadInt32(13064);
            statuses[ResourceReader.ReadInt32(13068)] = (UpdaterStatus)ResourceReader.ReadInt32(13072);
            DuskyHarbor2.Call(work, statuses);
            // The work is queued only after its states are set.
            StaticHolder0832.Call(InstanceHolder89.Invoke(), work, ResourceReader.ReadInt32(13076) != 0, ResourceReader.ReadInt32(13080) != 0);
            SingletonHolder0853.Call(DuskyFerry.Invoke(), EmbeddedStrings.ReadString(44841));
        }
    }
}
