namespace GameUpdateService.ProtoBuf
{
    /// <summary>
    /// A command number with its protobuf message, before framing or after parsing.
    /// </summary>
    public class PacketPack
    {
        public ushort Command { get; set; }
        public object Data { get; set; }

        public static PacketPack Factory(ushort command, object data)
        {
            return new PacketPack { Command = command, Data = data };
        }
    }
}
