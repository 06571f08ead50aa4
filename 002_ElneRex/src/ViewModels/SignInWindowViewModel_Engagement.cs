using System.Windows;
using Core;
using Formula.Services.ThirdPartySignIn.Data;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        private void OnRefreshRequested()
        {
            InstanceHolder543.Invoke(this, (WindowState)ResourceReader.ReadInt32(4904));
        }

        private void OnSelectionCleared()
        {
            InstanceHolder0563.Invoke(EmbeddedStrings.ReadString(4439));
            InstanceHolder04.Call(this);
        }

        private bool CanSelectItem(object d)
        {
            if (!InstanceHolder0734.Invoke(InstanceHolder050.Invoke(this)))
            {
                if (SingletonHolder0473.Invoke(this))
                {
                    // The bool is turned into 1 or 0, so this can match only when the stored
                    // number is 0 or 1; any other number makes it false.
                    return (KeenAnchor2.Invoke(this) ? 1 : 0) == ResourceReader.ReadInt32(4908);
                }
            }
            // Reached when either check above does not pass; any nonzero stored number gives true.
            return ResourceReader.ReadInt32(4912) != 0;
        }

        private void ExecuteSnsLoginA()
        {
            // The enum cast does no range check, so any stored number reaches
            // StartThirdPartySignIn unchanged.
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
            GentleAnchor.Invoke(this, ResourceReader.ReadInt32(4928) != 0);
        }

        private void OnBusyChanged(bool d)
        {
            DefaultHolder100.Invoke(this, d);
        }

        private bool CanNavigate()
        {
            // As in CanSelectItem, only a stored 0 or 1 can ever match.
            return (KeenAnchor2.Invoke(this) ? 1 : 0) == ResourceReader.ReadInt32(4932);
        }

        private void OnCloseRequested()
        {
            if (InstanceHolder0734.Invoke(DefaultHolder066.Invoke(this))) { return; }
            _ = InstanceHolder130.Invoke(DefaultHolder066.Invoke(this));
        }

        private void OnLauncherReady()
        {
            // SelectedGameTitle takes precedence; the chain below is tried only when this check
            // rejects it.
            if (!InstanceHolder0734.Invoke(SelectedGameTitle))
            {
                InstanceHolder130.Invoke(SelectedGameTitle);
                return;
            }
            if (InstanceHolder0734.Invoke(SingletonHolder1072.Call(StaticHolder0152.Call(SingletonHolder50.Invoke(this))))) { return; }
            _ = InstanceHolder130.Invoke(SingletonHolder1072.Call(StaticHolder0152.Call(SingletonHolder50.Invoke(this))));
        }

        private void OnLauncherUpdated()
        {
            if (InstanceHolder0734.Invoke(InstanceHolder1196.Call(StaticHolder0152.Call(SingletonHolder50.Invoke(this))))) { return; }
            _ = InstanceHolder130.Invoke(InstanceHolder1196.Call(StaticHolder0152.Call(SingletonHolder50.Invoke(this))));
        }
    }
}
