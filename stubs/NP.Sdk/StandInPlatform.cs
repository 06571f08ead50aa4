// Stand-in for the platform sign-in service: holds the accounts it was given (those of its data file NP.Sdk.data.json
// beside it, and any a test adds), the sessions it opened and the codes and approvals still pending, and answers every
// sign-in call from them. Nothing here passes by default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NP.Sdk.Core;

namespace NP.Sdk
{
    public static class StandInPlatform
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, PlatformAccount> accounts = new Dictionary<string, PlatformAccount>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, PlatformSession> sessions = new Dictionary<string, PlatformSession>();

        /// <summary>Address the client signs in from.</summary>
        public static string ClientIp { get; set; } = "127.0.0.1";
        /// <summary>Id of this machine as a device.</summary>
        public static string DeviceId { get; set; } = Environment.MachineName;
        /// <summary>0 no maintenance, 1 maintenance (sign-in refused), 2 inspection.</summary>
        public static int MaintenanceStatus { get; set; }
        public static string CountryCode { get; set; } = string.Empty;
        public static bool DeviceAuthOnline { get; set; } = true;
        /// <summary>Page where an authenticator app is set up; a setting points it at a local address.</summary>
        public static string OtpRegistrationUrl { get; set; }
        public static TimeSpan IpAuthCodeLifetime { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>The session the client holds now (the last one opened and not ended).</summary>
        public static PlatformSession CurrentSession { get; private set; }

        static StandInPlatform()
        {
            Clear();
        }

        /// <summary>The shape of the data file: the maintenance state and the accounts.</summary>
        private class PlatformData
        {
            public int MaintenanceStatus;
            public List<PlatformAccount> Accounts = new List<PlatformAccount>();
        }

        public static void AddAccount(PlatformAccount account)
        {
            if (account == null || string.IsNullOrEmpty(account.LoginName))
                throw new ArgumentException("An account needs a login name.", nameof(account));
            lock (gate) accounts[account.LoginName] = account;
        }

        /// <summary>Forgets every account and session, resets the settings and reads the data file again.</summary>
        public static void Clear()
        {
            lock (gate)
            {
                accounts.Clear();
                sessions.Clear();
                CurrentSession = null;
                MaintenanceStatus = 0;
                CountryCode = string.Empty;
                DeviceAuthOnline = true;
                var path = Path.Combine(AppContext.BaseDirectory, "NP.Sdk.data.json");
                if (!File.Exists(path)) return;
                var data = JsonConvert.DeserializeObject<PlatformData>(File.ReadAllText(path));
                MaintenanceStatus = data.MaintenanceStatus;
                foreach (var account in data.Accounts) AddAccount(account);
            }
        }

        public static PlatformAccount FindAccount(string loginName)
        {
            if (string.IsNullOrEmpty(loginName)) return null;
            lock (gate) return accounts.TryGetValue(loginName, out var a) ? a : null;
        }

        /// <summary>The open session with this id, or the one whose second-factor key this is.</summary>
        public static PlatformSession FindSession(string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId)) return null;
            lock (gate)
            {
                var s = sessions.TryGetValue(sessionId, out var byId) ? byId : sessions.Values.FirstOrDefault(x => x.SecondaryAuthKey == sessionId);
                return s != null && !s.Ended ? s : null;
            }
        }

        /// <summary>
        /// Checks id and password. On success (and when only the IP code is missing) a session is opened
        /// and becomes the current one.
        /// </summary>
        public static NCPlatformErrorCodes SignIn(string loginName, string password, out PlatformSession session)
        {
            session = null;
            var account = FindAccount(loginName);
            if (account == null) return NCPlatformErrorCodes.AccountNotFound;
            if (!string.Equals(account.Password, password, StringComparison.Ordinal)) return NCPlatformErrorCodes.InvalidPassword;
            return Open(account, out session);
        }

        /// <summary>Signs in with a token the account was given (third-party or command-line sign-in).</summary>
        public static NCPlatformErrorCodes SignInWithToken(string token, out PlatformSession session)
        {
            session = null;
            PlatformAccount account;
            lock (gate) account = string.IsNullOrEmpty(token) ? null : accounts.Values.FirstOrDefault(a => a.AuthTokens.Contains(token));
            if (account == null) return NCPlatformErrorCodes.InvalidSession;
            return Open(account, out session);
        }

        private static NCPlatformErrorCodes Open(PlatformAccount account, out PlatformSession session)
        {
            session = null;
            if (MaintenanceStatus == 1) return NCPlatformErrorCodes.UnderMaintenance;
            if (account.IsBanned(DateTime.Now)) return NCPlatformErrorCodes.AccountIsFreezed;
            lock (gate)
            {
                session = new PlatformSession(account);
                session.IpVerified = !account.NeedsIpAuthCode || account.TrustedIps.Contains(ClientIp);
                if (session.NeedsSecondFactor) session.SecondaryAuthKey = Guid.NewGuid().ToString("N");
                sessions[session.Id] = session;
                CurrentSession = session;
            }
            return session.IpVerified ? NCPlatformErrorCodes.None : NCPlatformErrorCodes.IpAuthCodeRequired;
        }

        /// <summary>Raised when the platform ends a session (sign-out or kick).</summary>
        public static event Action<PlatformSession> SessionEnded;

        public static void EndSession(string sessionId)
        {
            PlatformSession s;
            lock (gate)
            {
                if (!sessions.TryGetValue(sessionId ?? string.Empty, out s)) return;
                s.Ended = true;
                sessions.Remove(sessionId);
                if (CurrentSession == s) CurrentSession = null;
            }
            SessionEnded?.Invoke(s);
        }

        /// <summary>Mails a fresh six-digit code to the account of a session waiting for it.</summary>
        public static NCPlatformErrorCodes SendIpAuthCode(PlatformSession session)
        {
            if (session == null || session.Ended) return NCPlatformErrorCodes.InvalidSession;
            var account = session.Account;
            lock (gate)
            {
                account.PendingIpAuthCode = Random.Shared.Next(0, 1000000).ToString("D6");
                account.PendingIpAuthCodeExpiry = DateTime.Now + IpAuthCodeLifetime;
                account.MailedIpAuthCodes.Add(account.PendingIpAuthCode);
            }
            return NCPlatformErrorCodes.None;
        }

        public static NCPlatformErrorCodes VerifyIpAuthCode(PlatformSession session, string code)
        {
            if (session == null || session.Ended) return NCPlatformErrorCodes.InvalidSession;
            var account = session.Account;
            lock (gate)
            {
                if (account.PendingIpAuthCode == null || code != account.PendingIpAuthCode) return NCPlatformErrorCodes.IpAuthCodeMismatch;
                if (DateTime.Now > account.PendingIpAuthCodeExpiry) return NCPlatformErrorCodes.IpAuthCodeExpired;
                account.PendingIpAuthCode = null;
                session.IpVerified = true;
            }
            return NCPlatformErrorCodes.None;
        }

        /// <summary>Remembers the client's address for the account once the session confirmed it.</summary>
        public static NCPlatformErrorCodes SaveIp(PlatformSession session)
        {
            if (session == null || session.Ended || !session.IpVerified) return NCPlatformErrorCodes.InvalidSession;
            lock (gate) session.Account.TrustedIps.Add(ClientIp);
            return NCPlatformErrorCodes.None;
        }

        /// <summary>A token for an app, only for a session that is fully signed in; null otherwise.</summary>
        public static string IssueToken(PlatformSession session, string appId)
        {
            if (session == null || !session.IsSignedIn || session.Account.IsBanned(DateTime.Now)) return null;
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Checks the code of the account's authenticator app; the right code passes the session's second factor.</summary>
        public static bool CheckOtp(PlatformSession session, string code)
        {
            if (session == null || session.Ended || string.IsNullOrEmpty(code)) return false;
            if (!session.Account.OtpRegistered || session.Account.OtpCode != code) return false;
            PassSecondFactor(session);
            return true;
        }

        public static void PassSecondFactor(PlatformSession session)
        {
            lock (gate) session.SecondFactorPassed = true;
        }

        /// <summary>The user answers the pending security-key request of an account.</summary>
        public static void AnswerFido(string loginName, bool approve)
        {
            var a = FindAccount(loginName) ?? throw new ArgumentException("Unknown account.", nameof(loginName));
            a.FidoApproved = approve;
        }
    }
}
