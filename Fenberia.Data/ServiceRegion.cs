using System;
using Newtonsoft.Json;

namespace Fenberia.Data
{
    /// <summary>
    /// A service region a game, game group or account belongs to, as the shipped region data
    /// describes it: its id, its region type and the registry root its installed games are
    /// recorded under. Two regions are the same region when their ids match (case ignored).
    /// </summary>
    public class ServiceRegion : IEquatable<ServiceRegion>
    {
        public static readonly ServiceRegion NCS = new ServiceRegion { Id = "NCS" };

        public static readonly ServiceRegion BRILELIN = new ServiceRegion { Id = "BRILELIN" };

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public ServiceRegionType Type { get; set; }

        [JsonProperty("registryRoot")]
        public string RegistryRoot { get; set; }

        public bool Equals(ServiceRegion other)
        {
            return other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as ServiceRegion);

        public override int GetHashCode() => Id == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Id);

        public override string ToString() => Id ?? string.Empty;

        public static bool operator ==(ServiceRegion left, ServiceRegion right) => ReferenceEquals(left, right) || (left is object && left.Equals(right));

        public static bool operator !=(ServiceRegion left, ServiceRegion right) => !(left == right);
    }
}
