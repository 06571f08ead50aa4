using System.Collections.Generic;

namespace Fenberia.Data
{
    /// <summary>Patterns of web addresses the launcher's browser allows (white list) or blocks (black list).</summary>
    public class WebContentFilters
    {
        public List<string> WhiteList { get; set; }

        public List<string> BlackList { get; set; }
    }
}
