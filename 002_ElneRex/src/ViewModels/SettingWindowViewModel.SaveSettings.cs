using Core;
using Fenberia.Data;
using Microsoft.CSharp.RuntimeBinder;
using ElneRex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElneRex.ViewModels
{
    public partial class SettingWindowViewModel : WindowViewModelBase
    {
        private async void LoadSetting()
        {
            // Loading stops here only when no streamer setting is pending and applying the pending
            // changes returns true. Otherwise the fields below are filled.
            if (!streamerSettingPending && ApplyPendingChanges())
            {
                return;
            }

            InstanceHolder0710.Invoke(StaticHolder1382.Invoke(this));
            if (InstanceHolder1374.Invoke())
            {
                InstanceHolder22.Call(Holder1103.Invoke());
            }
            else
            {
                InstanceHolder007.Invoke();
            }
            InstanceHolder0463.Invoke(SingletonHolder1322.Invoke(this) ? ResourceReader.ReadInt32(17712) : ResourceReader.ReadInt32(17708));
            if (SingletonHolder1322.Invoke(this))
            {
                string text;
                // When the code matches, the text is the plain value, with null turned into an
                // empty string. Otherwise the code is formatted into the text.
                if ((int)SingletonHolder0282.Call(Holder1103.Invoke()) == ResourceReader.ReadInt32(17716))
                {
                    text = InstanceHolder1009.Invoke() ?? "";
                }
                else
                {
                    text = Holder1053.Invoke(EmbeddedStrings.ReadString(49903), InstanceHolder1009.Invoke(), (object)SingletonHolder0282.Call(Holder1103.Invoke()));
                }
                BriskHarbor2.Invoke(EmbeddedStrings.ReadString(49950), text);
            }
            else
            {
                // With the condition off, the same key is cleared instead of written, so an old
                // value does not linger.
                InstanceHolder1004.Invoke(EmbeddedStrings.ReadString(49950));
            }
            if (InstanceHolder098.Invoke(SingletonHolder0173.Call(Holder132.Invoke()), SingletonHolder0173.Call(InstanceHolder1224.Invoke(this))))
            {
                // The dynamic call site is built once and cached in a static field. Later openings
                // reuse it and skip the binder setup.
                if (SiteCacheFour.SetStringSite == null)
                {
                    Type context = SingletonHolder1314.Invoke(CurrentMethodProvider.GetTypeHandle());
                    // Each slot of the argument info array describes one operand of the dynamic
                    // call: the target first, then the value.
                    CSharpArgumentInfo[] argumentInfo = CSharpArgumentInfoArrayFactory.CreateArray(ResourceReader.ReadInt32(17724));
                    argumentInfo[ResourceReader.ReadInt32(17728)] = StaticHolder063.Invoke((CSharpArgumentInfoFlags)ResourceReader.ReadInt32(17732), Holder552.Text);
                    argumentInfo[ResourceReader.ReadInt32(17736)] = StaticHolder063.Invoke((CSharpArgumentInfoFlags)ResourceReader.ReadInt32(17740), Holder552.Text);
                    SiteCacheFour.SetStringSite = InstanceHolder142.Invoke(SingletonHolder41.Invoke((CSharpBinderFlags)ResourceReader.ReadInt32(17720), EmbeddedStrings.ReadString(8703), null, context, argumentInfo));
                }
                // The call goes through the cached site's Target delegate, passing the site itself
                // first, as the runtime binder requires.
                InstanceHolder1077.Call(SiteCacheFour.SetStringSite.Target, SiteCacheFour.SetStringSite, InstanceHolder058.Invoke(), SingletonHolder0173.Call(InstanceHolder1224.Invoke(this)));
                InstanceHolder1213.Invoke(InstanceHolder1224.Invoke(this));
                // The message registration flag is set only for the BRILELIN service region. Other
                // regions leave it unchanged.
                if (DefaultHolder078.Invoke(InstanceHolder313.Call(Holder1103.Invoke()), ServiceRegions.BRILELIN))
                {
                    isMessageRegistered = ResourceReader.ReadInt32(17744) != 0;
                }
            }
            if (InstanceHolder1215.Invoke() != InstanceHolder1117.Invoke(StaticHolder1062.Call(InstanceHolder1103.Invoke(this))))
            {
                InstanceHolder0973.Invoke(ResourceReader.ReadInt32(17748));
            }
            Holder1082.Invoke(InstanceHolder1117.Invoke(StaticHolder1062.Call(InstanceHolder1103.Invoke(this))));
            SingletonHolder0302.Invoke(InstanceHolder1117.Invoke(StaticHolder1062.Call(InstanceHolder0892.Invoke(this))));
            Holder23.Invoke(InstanceHolder1117.Invoke(StaticHolder1062.Call(InstanceHolder413.Invoke(this))));
            IvoryEngine.Invoke(SingletonHolder1123.Invoke(this));
            InstanceHolder842.Invoke(SingletonHolder0654.Invoke(this));
            Holder040.Invoke(Holder442.Invoke(this) ? ResourceReader.ReadInt32(17756) : ResourceReader.ReadInt32(17752));
            Holder772.Invoke(Holder492.Invoke(this) ? ResourceReader.ReadInt32(17764) : ResourceReader.ReadInt32(17760));

            // Everything above runs synchronously before the first await. Because this method is
            // async void, callers cannot await it or catch exceptions thrown after this point.
            IList<GameGroup> groups = await InstanceHolder0944.Call(Holder1103.Invoke(), ResourceReader.ReadInt32(17768) != 0, SingletonHolder0892.Filter);

            // GroupJoin matches each game with its common data by display name and code. The
            // result is then flattened into one setting entry per selection.
            InstanceHolder752.Invoke(Holder051.Invoke(this)
                .GroupJoin(SingletonHolder0243.Invoke(this), AsyncSteps.Instance.GetGameDisplayName, AsyncSteps.Instance.GetCommonDataCode, AsyncSteps.Instance.CreateGameCommonDataPair)
                .SelectMany(AsyncSteps.Instance.SelectCommonData, AsyncSteps.Instance.CreateCommonDataSelection)
                .Select(AsyncSteps.Instance.CreateCommonDataLabel)
                .Select(AsyncSteps.Instance.CreateGameSetting)
                .ToList());
            BriskLadder.Invoke(InstanceHolder1023.Invoke(this) ? ResourceReader.ReadInt32(17784) : ResourceReader.ReadInt32(17780));
            // The label is filled only in one microphone status. In every other status it is an
            // empty string.
            InstanceHolder1366.Invoke((int)microphoneStatus == ResourceReader.ReadInt32(17788) ? InstanceHolder044.Call(SingletonHolder0792.Invoke(this)) : string.Empty);
            SingletonHolder0903.Invoke(InstanceHolder0843.Invoke(this) ? ResourceReader.ReadInt32(17796) : ResourceReader.ReadInt32(17792));
            // The language text is shown only in one change state. In every other state it is
            // empty.
            Compiler2.Invoke((int)languageChangeState == ResourceReader.ReadInt32(17800) ? StaticHolder1062.Call(GentleEmber.Invoke(this)) : string.Empty);
            InstanceHolder0833.Invoke(Wiper.Invoke(this));
            InstanceHolder1114.Invoke(SingletonHolder1362.Invoke(this) ? ResourceReader.ReadInt32(17808) : ResourceReader.ReadInt32(17804));
            Holder106.Invoke(InstanceHolder027.Call(InstanceHolder0552.Invoke(this)));
            InstanceHolder1.Invoke(SingletonHolder0163.Invoke(this));
            DefaultHolder029.Invoke(InstanceHolder1117.Invoke(StaticHolder1062.Call(InstanceHolder026.Invoke(this))));
            SingletonHolder38.Invoke(DefaultHolder046.Invoke(this) ? ResourceReader.ReadInt32(17816) : ResourceReader.ReadInt32(17812));
            Sparker.Invoke(Holder29.Invoke(this));
            StaticHolder116.Invoke(Holder130.Invoke(this));
            SingletonHolder002.Invoke(GentleGlyph.Invoke(this) ? ResourceReader.ReadInt32(17824) : ResourceReader.ReadInt32(17820));
            SingletonHolder130.Invoke(InstanceHolder1343.Invoke(this));

            // Every game in every loaded group receives the same value from Holder442 that also
            // drives the choice on line 77.
            foreach (Game game in groups.SelectMany(AsyncSteps.Instance.SelectGroupGames))
            {
                InstanceHolder78.Call(SharedHolder030.Call(game), Holder442.Invoke(this));
            }

            // The streamer hookup runs only when both checks pass, so the manager is touched only
            // after the second check has accepted it.
            if (InstanceHolder0246.Invoke() && InstanceHolder77.Call(DefaultHolder125.Invoke()))
            {
                NcStreamerRemoteManager manager = DefaultHolder125.Invoke();
                // The first call takes the handler off and the second puts it back. Reopening the
                // window therefore leaves exactly one SetStreamerEnabledAsync subscription instead
                // of stacking duplicates.
                manager.StreamerSettingRequestCompleted = BoolActionCaster.Cast(StaticHolder095.Invoke(manager.StreamerSettingRequestCompleted, new Action<bool>(SetStreamerEnabledAsync)));
                NcStreamerRemoteManager streamerManager = DefaultHolder125.Invoke();
                streamerManager.StreamerSettingRequestCompleted = BoolActionCaster.Cast(InstanceHolder0985.Invoke(streamerManager.StreamerSettingRequestCompleted, new Action<bool>(SetStreamerEnabledAsync)));
                InstanceHolder1006.Invoke(this, ResourceReader.ReadInt32(17832) != 0);
                // Listeners are registered last, after every field is filled, so the initial fill
                // does not trigger change handling.
                RegisterSettingsListeners();
            }
        }
    }
}
