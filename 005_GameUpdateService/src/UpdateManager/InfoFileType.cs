/*
 * A protobuf-net enum. The explicit ProtoEnum names and values fix the serialized form at 0 to 4,
 * independent of member order.
 */
using ProtoBuf;

namespace UpdateManager
{
    [ProtoContract(Name = @"InfoFileType")]
    public enum InfoFileType
    {
        [ProtoEnum(Name = @"TypeGame", Value = 0)]
        TypeGame = 0,
        [ProtoEnum(Name = @"TypeCompany", Value = 1)]
        TypeCompany,
        [ProtoEnum(Name = @"TypeService", Value = 2)]
        TypeService,
        [ProtoEnum(Name = @"TypeVersion", Value = 3)]
        TypeVersion,
        [ProtoEnum(Name = @"TypeAll", Value = 4)]
        TypeAll
    }
}
