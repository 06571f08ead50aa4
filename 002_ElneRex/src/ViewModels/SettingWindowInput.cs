using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Fenberia.Data.Models;

namespace ElneRex.ViewModels
{
    /// <summary>What a window's key handler forwards to its view model's WindowKeyDownCommand.</summary>
    public enum PreviewKeyDownType
    {
        KEYDOWN,
        UP,
        ALT_KEYDOWN,
    }

    public class PreviewKeyDownResult
    {
        public PreviewKeyDownType Type { get; set; }

        public KeyEventArgs key { get; set; }

        public bool isDown { get; set; }
    }

    public enum DialogMsgID
    {
        ASK_USER_KEEP_SETTING_CHANGE,
    }

    public static class CommonDefine
    {
        public const string MESSENGER_SETTING_WINDOW_CONTROL_KEY_DOWN_TIMER_ENABLE = nameof(MESSENGER_SETTING_WINDOW_CONTROL_KEY_DOWN_TIMER_ENABLE);
    }

    public static class ElneRexHelper
    {
        /// <summary>True for a Ctrl, Shift or Alt key (Alt arrives as Key.System).</summary>
        public static bool IsControlKeyUpOrDown(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftShift || key == Key.RightShift || key == Key.LeftAlt || key == Key.RightAlt;
        }
    }

    /// <summary>The games the signed-in account has activated (the setting window's game list).</summary>
    public class AppDataManager
    {
        public static AppDataManager Instance { get; } = new AppDataManager();

        public List<CommonData> Activations { get; set; } = new List<CommonData>();
    }
}

namespace ElneRex
{
    public enum KnownFolder
    {
        LocalAppDataLow,
        Downloads,
    }

    /// <summary>Paths of the user's known folders that Environment.SpecialFolder lacks.</summary>
    public static class KnownFolders
    {
        public static string GetPath(KnownFolder folder)
        {
            string profile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            return folder == KnownFolder.Downloads ? Path.Combine(profile, "Downloads") : Path.Combine(profile, "AppData", "LocalLow");
        }
    }
}
