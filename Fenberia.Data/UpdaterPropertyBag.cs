using System.Collections.Generic;
using Fenberia.Data.Models.Update;

namespace Fenberia.Data
{
    /// <summary>
    /// Facts about the running update that go along with each status change.
    /// </summary>
    public class UpdaterPropertyBag
    {
        public UpdateMode? UpdateMode { get; set; }
        public int? FromVersion { get; set; }
        public int? ToVersion { get; set; }
        public long? DownloadSize { get; set; }

        public void Clear()
        {
            UpdateMode = null;
            FromVersion = null;
            ToVersion = null;
            DownloadSize = null;
        }

        /// <summary>
        /// Only the facts that are set.
        /// </summary>
        public IDictionary<string, string> ToDictionary()
        {
            var properties = new Dictionary<string, string>();
            if (UpdateMode.HasValue) properties.Add(nameof(UpdateMode), UpdateMode.ToString());
            if (FromVersion.HasValue) properties.Add(nameof(FromVersion), FromVersion.ToString());
            if (ToVersion.HasValue) properties.Add(nameof(ToVersion), ToVersion.ToString());
            if (DownloadSize.HasValue) properties.Add(nameof(DownloadSize), DownloadSize.ToString());
            return properties;
        }
    }
}
