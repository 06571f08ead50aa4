/*
 * Keeps a most-recent-first list of saved logins in the user data. Adding an account moves or
 * inserts its entry at the front and trims the tail; reading returns a filtered, cleaned and
 * de-duplicated view; deleting writes the list straight back through UserDataManager.SaveUserData.
 * Only AddAccount loads user data itself, while the other methods use whatever
 * UserDataManager.UserData already holds.
 */
namespace ElneRex.Helpers;

using System.Collections.Generic;
using System.Linq;
using System;
using Core;
using Fenberia.Data.Models.Login;
using Fenberia.Data.Models;

public static class AccountManager
{
    public static void AddAccount(string accountType, string loginName, PublishContinentData selectedContinent)
    {
        // If loading fails, nothing is changed or saved.
        if (!UserDataManager.TryLoadUserData())
        {
            return;
        }

        var savedAccountIds = UserDataManager.UserData?.SavedAccountsEmailOrTorX ?? new List<SavedUserId>();
        // Matching is exact and case-sensitive on the key, and it ignores the account type.
        if (savedAccountIds.Any(x => x.AccessTokenOrAccountKey.Equals(loginName)))
        {
            var savedAccountUserId = savedAccountIds.First(x => x.AccessTokenOrAccountKey.Equals(loginName));
            savedAccountUserId.PublishContinentData = selectedContinent;
            savedAccountUserId.LastAttemptedLoginDate = DateTime.Now;
            // Removing the entry and reinserting it at index 0 puts the latest attempt first.
            savedAccountIds.Remove(savedAccountUserId);
            savedAccountIds.Insert(0, savedAccountUserId);
        }
        else
        {
            var tempSavedAccounts = savedAccountIds;
            var savedUserId = new SavedUserId();
            savedUserId.AccountType = accountType;
            savedUserId.AccessTokenOrAccountKey = loginName;
            savedUserId.LastAttemptedLoginDate = DateTime.Now;
            savedUserId.PublishContinentData = selectedContinent;
            // tempSavedAccounts is the same list object, so this insert lands in savedAccountIds.
            tempSavedAccounts.Insert(0, savedUserId);
        }

        if (savedAccountIds.Count > ResourceReader.GetConstant(6396))
        {
            // Only one entry is dropped per call, the one at the end, which is furthest from the
            // most recent.
            savedAccountIds.RemoveAt(savedAccountIds.Count - 1);
        }

        UserDataManager.SaveUserData(savedAccountIds);
    }

    public static IList<SavedUserId> GetSavedAccountIds()
    {
        // Filter out accounts that have not been updated in 3 days using a predicate for conciseness.
        if (UserDataManager.UserData?.SavedAccountsEmailOrTorX == null)
        {
            return null;
        }

        var availableAccounts = UserDataManager.UserData.SavedAccountsEmailOrTorX
                                    .Where(d => !string.IsNullOrEmpty(d.AccessTokenOrAccountKey) && (DateTime.Now - d.LastAttemptedLoginDate).TotalDays < 3).ToList();
        // Each kept key has three looked-up substrings removed before the duplicate check below.
        availableAccounts.ForEach(d => d.AccessTokenOrAccountKey = d.AccessTokenOrAccountKey
                                    .Replace(EmbeddedStrings.Lookup(51376), "")
                                    .Replace(EmbeddedStrings.Lookup(51288), "")
                                    .Replace(EmbeddedStrings.Lookup(51331), ""));
        var savedAccounts = new List<SavedUserId>();
        // The query is lazy, so each Exists check sees entries added in earlier iterations. The
        // first of any keys equal ignoring case with the same type wins; for example, "A" then "a"
        // of one type keeps only "A".
        foreach (var steamAccounts in from currAccount in availableAccounts where !savedAccounts.Exists(d => string.Equals(d.AccessTokenOrAccountKey, currAccount.AccessTokenOrAccountKey, StringComparison.OrdinalIgnoreCase) && d.AccountType == currAccount.AccountType) select currAccount)
        {
            savedAccounts.Add(steamAccounts);
        }

        return savedAccounts;
    }

    public static bool DeleteAccount(string loginName)
    {
        var savedAccounts = UserDataManager.UserData?.SavedAccountsEmailOrTorX;
        if (savedAccounts == null || !savedAccounts.Any(d => d.AccessTokenOrAccountKey.Equals(loginName)))
        {
            return false;
        }

        var savedAccount = savedAccounts.First(d => d.AccessTokenOrAccountKey.Equals(loginName));
        // Only the first exact match is removed, and the list is saved whether or not other
        // matches remain.
        var removeResult = savedAccounts.Remove(savedAccount);
        UserDataManager.SaveUserData(savedAccounts);
        return removeResult;
    }

    public static void DeleteAllAccounts()
    {
        // Stores the holder's list in place of the current one rather than clearing the current
        // list.
        UserDataManager.SaveUserData(SavedUserIdsHolder.SavedUserIds);
    }
}
