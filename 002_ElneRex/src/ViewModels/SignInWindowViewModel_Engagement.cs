/*
 * Event handlers and command checks for the sign-in window. They set the window state, send a
 * message and close the view, start third-party sign-in for one of three kinds, set flags, and
 * open web pages in the shell. Most constants are read from ResourceReader by index, and every URL
 * handler does nothing when its URL is null or empty.
 */
using System.Windows;
using Core;
using Formula.Services.ThirdPartySignIn.Data;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        private void OnRefreshRequested()
        {
            SignInWindowStateWriter.Invoke(this, (WindowState)ResourceReader.ReadInt32(4904));
        }

        private void OnSelectionCleared()
        {
            SendStringMessageCaller.Invoke(EmbeddedStrings.ReadString(4439));
            // The message is sent before the view closes.
            CloseSignInViewCaller.Call(this);
        }

        private bool CanSelectItem(object d)
        {
            // A non-empty login name and a password are both needed to reach the busy check;
            // otherwise the result is a fixed value read from resources.
            if (!StringIsNullOrEmptyCaller.Invoke(LoginNameReader.Invoke(this)))
            {
                if (HasPasswordReader.Invoke(this))
                {
                    // The busy flag becomes 1 or 0 so it can be compared with the integer read
                    // from resources.
                    return (SignInBusyReader.Invoke(this) ? 1 : 0) == ResourceReader.ReadInt32(4908);
                }
            }
            return ResourceReader.ReadInt32(4912) != 0;
        }

        private void ExecuteSnsLoginA()
        {
            StartThirdPartySignIn((ThirdPartyKind)ResourceReader.ReadInt32(4916));
        }

        private void ExecuteSnsLoginB()
        {
            StartThirdPartySignIn((ThirdPartyKind)ResourceReader.ReadInt32(4920));
        }

        private void ExecuteSnsLoginC()
        {
            StartThirdPartySignIn((ThirdPartyKind)ResourceReader.ReadInt32(4924));
        }

        private void OnSignInRequested()
        {
            ShowErrorMessageWriter.Invoke(this, ResourceReader.ReadInt32(4928) != 0);
        }

        private void OnBusyChanged(bool d)
        {
            // The incoming flag is written straight to HasPassword.
            HasPasswordWriter.Invoke(this, d);
        }

        private bool CanNavigate()
        {
            return (SignInBusyReader.Invoke(this) ? 1 : 0) == ResourceReader.ReadInt32(4932);
        }

        private void OnCloseRequested()
        {
            if (StringIsNullOrEmptyCaller.Invoke(NavigateErrorUrlReader.Invoke(this))) { return; }
            // The URL is read again here, and the result of opening it is discarded.
            _ = OpenUrlInShellCaller.Invoke(NavigateErrorUrlReader.Invoke(this));
        }

        private void OnLauncherReady()
        {
            // A non-empty SelectedGameTitle is opened as a URL and wins over the launcher's
            // sign-up URL.
            if (!StringIsNullOrEmptyCaller.Invoke(SelectedGameTitle))
            {
                OpenUrlInShellCaller.Invoke(SelectedGameTitle);
                return;
            }
            if (StringIsNullOrEmptyCaller.Invoke(SignUpUrlReader.Call(LauncherUrlSettingsReader.Call(SignInLauncherReader.Invoke(this))))) { return; }
            _ = OpenUrlInShellCaller.Invoke(SignUpUrlReader.Call(LauncherUrlSettingsReader.Call(SignInLauncherReader.Invoke(this))));
        }

        private void OnLauncherUpdated()
        {
            // The find-account URL comes from the launcher's URL settings, the same path used for
            // the sign-up URL.
            if (StringIsNullOrEmptyCaller.Invoke(FindAccountUrlReader.Call(LauncherUrlSettingsReader.Call(SignInLauncherReader.Invoke(this))))) { return; }
            _ = OpenUrlInShellCaller.Invoke(FindAccountUrlReader.Call(LauncherUrlSettingsReader.Call(SignInLauncherReader.Invoke(this))));
        }
    }
}
