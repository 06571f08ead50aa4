/*
 * Chooses at start-up between loading right away, going to the tray, or asking the user first, and
 * on close runs two game confirmations before exiting or closing. Settings, resource values and
 * calls all come through Core delegates. Dialog texts are fetched by member name from a localized
 * text object through runtime binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.CSharp.RuntimeBinder;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// 起動確認を行い、読み込みまたはトレイアイコンの初期化を行う
        /// </summary>
        private async void ConfirmAndLoad(bool dialogAccepted)
        {
            // If the tray-mode setting differs from this resource value, the tray path is skipped
            // and loading starts at once.
            if (Core.TrayModeSettingReader.Invoke() != Core.ResourceReader.ReadInt32(13092))
            {
                await LoadAsync(dialogAccepted);
                return;
            }

            // A nonzero "not ask anymore" setting goes to the tray with no dialog.
            if (Core.NonZeroChecker.Invoke(Core.NotAskAnymoreSettingReader.Invoke()))
            {
                InitializeTrayIcon();
                return;
            }

            string title = GetDynamicText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(41084));
            string message = GetDynamicText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(44922));
            string detail = GetDynamicText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(40774));

            // The fourth argument passes the current "not ask anymore" state to the dialog. The
            // last two flags are resource values tested against zero.
            Fenberia.Controls.ConfirmWindowResult result = await Core.OpenConfirmWindowCaller.Invoke(
                title,
                message,
                detail,
                Core.NonZeroChecker.Invoke(Core.NotAskAnymoreSettingReader.Invoke()),
                Core.ResourceReader.ReadInt32(13156) != 0,
                Core.ResourceReader.ReadInt32(13160) != 0);

            // The default (zero) result goes to the tray. A result equal to the resource value
            // loads. Any other result does nothing.
            if (result == default(Fenberia.Controls.ConfirmWindowResult))
            {
                InitializeTrayIcon();
            }
            else if ((int)result == Core.ResourceReader.ReadInt32(13172))
            {
                await LoadAsync(dialogAccepted);
            }
        }

        /// <summary>
        /// 状態を確認し、必要に応じて終了処理を行う
        /// </summary>
        private async Task CheckAndCloseAsync(bool force)
        {
            // The two confirmations run in order, and a true from either stops closing.
            if (await Core.ShowAvailableGameConfirmCaller.Invoke(Core.GameWorkManagerReader.Invoke()))
            {
                return;
            }

            if (await Core.ShowNoSelectedGameConfirmCaller.Invoke(Core.GameWorkManagerReader.Invoke()))
            {
                return;
            }

            // With force set, the app exits through the service locator instead of the normal
            // close.
            if (force)
            {
                Core.ExitAppCaller.Invoke(Core.LauncherServiceLocatorReader.Invoke());
                return;
            }

            await CloseAsync();
        }

        private static string GetDynamicText(object source, string memberName)
        {
            // Works like reading dynamic source.memberName and casting it to string; a missing
            // member throws RuntimeBinderException.
            CallSite<Func<CallSite, object, object>> getMember = CallSite<Func<CallSite, object, object>>.Create(
                Binder.GetMember(
                    CSharpBinderFlags.None,
                    memberName,
                    typeof(MainWindowViewModel),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, Core.NullTextHolder.Text) }));
            CallSite<Func<CallSite, object, string>> convert = CallSite<Func<CallSite, object, string>>.Create(
                Binder.Convert(CSharpBinderFlags.None, typeof(string), typeof(MainWindowViewModel)));
            return convert.Target(convert, getMember.Target(getMember, source));
        }
    }
}
