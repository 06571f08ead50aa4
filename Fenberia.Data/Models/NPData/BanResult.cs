using System;

namespace Fenberia.Data.Models.NPData
{
    /// <summary>Whether the account is banned from a game group, why and until when (null: for good).</summary>
    public class BanResult
    {
        public bool IsBanned { get; set; }

        public string Reason { get; set; }

        public DateTime? EndTime { get; set; }
    }
}
