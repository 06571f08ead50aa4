using System;
using Fenberia.Data.Models;
using Newtonsoft.Json;

namespace Fenberia.Data.Models.Login
{
    /// <summary>A sign-in the launcher remembers, saved in the user's settings.</summary>
    public class SavedUserId
    {
        public string UserId { get; set; }

        public string Password { get; set; }

        public string AccountType { get; set; }

        public string AccessTokenOrAccountKey { get; set; }

        public DateTime LastAttemptedLoginDate { get; set; }

        public string ServerName { get; set; }

        public PublishContinentData PublishContinentData { get; set; }

        /// <summary>The user id, under the names some callers read it by.</summary>
        [JsonIgnore]
        public string Id
        {
            get => UserId;
            set => UserId = value;
        }

        [JsonIgnore]
        public string userId
        {
            get => UserId;
            set => UserId = value;
        }

        /// <summary>The account type as its number.</summary>
        [JsonIgnore]
        public int accountType
        {
            get => int.TryParse(AccountType, out var type) ? type : 0;
            set => AccountType = value.ToString();
        }
    }
}
