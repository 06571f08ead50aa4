/*
 * Models a set of regions, each with a name, value and app id, plus a shared format string.
 */
using System.Collections.Generic;

namespace GameUpdateService.Models
{
    public class RegionInfo
    {
        public List<RegionSpec> RegionList { get; set; }
        public string Format { get; set; }
        public RegionInfo()
        {
            // Starts empty rather than null, so callers can add entries at once.
            RegionList = new List<RegionSpec>();
        }
    }

    public class RegionSpec
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string AppId { get; set; }
    }
}
