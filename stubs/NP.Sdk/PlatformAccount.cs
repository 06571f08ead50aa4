// Stand-in for the platform sign-in service: one account the stand-in platform was given, with its state
// (ban, IP auth code, second factor, pending codes and approvals) and the data the platform answers with.
using System;
using System.Collections.Generic;

namespace NP.Sdk
{
    public class PlatformAccount
    {
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string UserId { get; set; } = Guid.NewGuid().ToString("N");
        public string UserName { get; set; }
        public string Email { get; set; }
        public int Age { get; set; }
        /// <summary>Whether the account holds a licence to play; none unless given.</summary>
        public bool HasLicense { get; set; }

        public bool Banned { get; set; }
        public string BanReason { get; set; }
        /// <summary>End of the ban; null bans for good.</summary>
        public DateTime? BanEndTime { get; set; }
        /// <summary>Game groups (by id) the account is banned from, with the reason.</summary>
        public Dictionary<string, string> GameBans { get; } = new Dictionary<string, string>();

        /// <summary>Sign-in from an address outside TrustedIps must be confirmed with a mailed code.</summary>
        public bool NeedsIpAuthCode { get; set; }
        public HashSet<string> TrustedIps { get; } = new HashSet<string>();
        /// <summary>Codes the platform mailed to the account, newest last.</summary>
        public List<string> MailedIpAuthCodes { get; } = new List<string>();
        internal string PendingIpAuthCode;
        internal DateTime PendingIpAuthCodeExpiry;

        /// <summary>Name of the second factor the account signs in with ("GoogleOTP", "Fido", "DeviceSecondaryAuth"); null for none.</summary>
        public string SecondFactor { get; set; }
        /// <summary>Further factors the account may fall back to.</summary>
        public List<string> OtherSecondFactors { get; } = new List<string>();
        /// <summary>Code the account's authenticator app shows now.</summary>
        public string OtpCode { get; set; }
        /// <summary>False while the authenticator app is still to be set up.</summary>
        public bool OtpRegistered { get; set; } = true;
        public bool FidoRegistered { get; set; }
        /// <summary>Answer of the security key to the pending request; null while nobody answered.</summary>
        public bool? FidoApproved { get; set; }
        /// <summary>Answer on the registered device to the pending request; null while nobody answered.</summary>
        public bool? DeviceApproved { get; set; }
        public List<string> Devices { get; } = new List<string>();
        public int DeviceLimit { get; set; } = 3;
        /// <summary>Code the platform gave the user to register a device.</summary>
        public string DeviceRegisterCode { get; set; }

        /// <summary>Tokens (from third-party or command-line sign-in) that sign this account in.</summary>
        public HashSet<string> AuthTokens { get; } = new HashSet<string>();
        public List<string> Roles { get; } = new List<string>();
        public HashSet<string> Subscriptions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, long> Balances { get; } = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        public bool MarketAgreed { get; set; }
        public HashSet<string> GamePlayAgreements { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public int GamePlayAgreementLevel { get; set; }
        public int InternetCafeId { get; set; }
        public long CafeTotalAmount { get; set; }
        public long CafeAmountBalance { get; set; }
        public int CafeChargeMode { get; set; }
        public List<string> StampMissionLogs { get; } = new List<string>();

        public bool IsBanned(DateTime now) => Banned && (BanEndTime == null || BanEndTime > now);
    }
}
