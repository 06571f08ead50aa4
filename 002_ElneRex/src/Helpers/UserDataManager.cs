namespace ElneRex.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;
using AldeNo;
using ElneRex.Settings;
using Fenberia.Data.Models.Login;

/// <summary>
/// The user's data the launcher keeps between runs: the sign-ins it remembers, most recent first.
/// </summary>
public class UserData
{
    public List<SavedUserId> SavedAccountsEmailOrTorX { get; set; } = new List<SavedUserId>();
}

/// <summary>
/// Loads and saves the user's data through the launcher's settings (the saved-id list, stored encrypted).
/// </summary>
public static class UserDataManager
{
    private static UserData userData;

    /// <summary>Loaded by TryLoadUserData, on first read at the latest; null while it cannot be read.</summary>
    public static UserData UserData
    {
        get { if (userData == null) TryLoadUserData(); return userData; }
        private set { userData = value; }
    }

    /// <summary>False when the stored list cannot be read; the data loaded before is kept then.</summary>
    public static bool TryLoadUserData()
    {
        try
        {
            UserData = new UserData { SavedAccountsEmailOrTorX = AppSettings.SavedUserIds?.ToList() ?? new List<SavedUserId>() };
            return true;
        }
        catch (Exception ex)
        {
            Logger.Instance.Error(ex);
            return false;
        }
    }

    public static void SaveUserData(IList<SavedUserId> savedUserIds)
    {
        AppSettings.SavedUserIds = savedUserIds;
        UserData = new UserData { SavedAccountsEmailOrTorX = savedUserIds?.ToList() ?? new List<SavedUserId>() };
    }
}
