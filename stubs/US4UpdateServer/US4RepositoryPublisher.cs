// Stand-in for the US4 repository's publishing step: lays out one version of a game folder the way
// the repository serves it: "{repository}/{gameId}/{version}/Patch/" holds each file LZMA-packed
// ("name.zip"), a delta against the previous version for changed files ("name.dlt.zip", VCDIFF),
// and the LZMA-packed FileInfoMap and PatchFileInfo lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using SharpCompress.Compressors.LZMA;

namespace US4UpdateServer
{
    public static class US4RepositoryPublisher
    {
        private const int TypeNone = 0, TypeAdd = 1, TypePatch = 2;

        /// <summary>
        /// Publishes the game folder as the given version; with the previous version's folder,
        /// unchanged files are marked so and changed ones get a delta.
        /// </summary>
        public static void Publish(string repositoryFolder, string gameId, int version, string gameFolder, string previousGameFolder = null)
        {
            var patchFolder = Path.Combine(repositoryFolder, gameId, version.ToString(), "Patch");
            Directory.CreateDirectory(patchFolder);
            var fileMap = new List<string>();
            var patchMap = new List<string>();

            foreach (var file in Directory.GetFiles(gameFolder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var name = Path.GetRelativePath(gameFolder, file).Replace(Path.DirectorySeparatorChar, '\\');
                var content = File.ReadAllBytes(file);
                fileMap.Add($"{name}\t{content.Length}\t{Hash(content)}\t1");

                var previous = previousGameFolder == null ? null : Path.Combine(previousGameFolder, Path.GetRelativePath(gameFolder, file));
                var old = previous != null && File.Exists(previous) ? File.ReadAllBytes(previous) : null;
                var type = old == null ? TypeAdd : old.SequenceEqual(content) ? TypeNone : TypePatch;

                var packed = WritePacked(patchFolder, name + ".zip", content);
                patchMap.Add($"{name}\t{name}.zip\t{packed.Length}\t{Hash(packed)}\t{type}\t1");
                if (type == TypePatch)
                {
                    var delta = WritePacked(patchFolder, name + ".dlt.zip", VcDiffEncode(old, content));
                    patchMap.Add($"{name}.dlt\t{name}.dlt.zip\t{delta.Length}\t{Hash(delta)}\t{TypeNone}\t1");
                }
            }

            WritePacked(patchFolder, $"FileInfoMap_{gameId}_{version}.dat.zip", System.Text.Encoding.UTF8.GetBytes(string.Join("\n", fileMap)));
            WritePacked(patchFolder, $"PatchFileInfo_{gameId}_{version}.dat.zip", System.Text.Encoding.UTF8.GetBytes(string.Join("\n", patchMap)));
        }

        public static string Hash(byte[] content) => Convert.ToHexString(SHA1.HashData(content));

        /// <summary>
        /// LZMA-alone: 5 property bytes, the 8-byte unpacked size, then the packed data.
        /// </summary>
        public static byte[] Pack(byte[] content)
        {
            var output = new MemoryStream();
            var data = new MemoryStream();
            byte[] properties;
            using (var lzma = LzmaStream.Create(new LzmaEncoderProperties(), false, data))
            {
                lzma.Write(content, 0, content.Length);
                properties = lzma.Properties;
            }
            output.Write(properties, 0, 5);
            output.Write(BitConverter.GetBytes((long)content.Length), 0, 8);
            var packed = data.ToArray();
            output.Write(packed, 0, packed.Length);
            return output.ToArray();
        }

        private static byte[] WritePacked(string folder, string name, byte[] content)
        {
            var path = Path.Combine(folder, name.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var packed = Pack(content);
            File.WriteAllBytes(path, packed);
            return packed;
        }

        /// <summary>
        /// One VCDIFF window over the whole old file: the common head and tail are copied from
        /// it, the middle is added (default code table, explicit sizes, absolute addresses).
        /// </summary>
        public static byte[] VcDiffEncode(byte[] source, byte[] target)
        {
            int head = 0, tail = 0;
            while (head < source.Length && head < target.Length && source[head] == target[head]) head++;
            while (tail < source.Length - head && tail < target.Length - head && source[source.Length - 1 - tail] == target[target.Length - 1 - tail]) tail++;

            var data = new MemoryStream();
            var inst = new MemoryStream();
            var addr = new MemoryStream();
            if (head > 0)
            {
                inst.WriteByte(19); // COPY, size follows, mode SELF
                WriteInt(inst, head);
                WriteInt(addr, 0);
            }
            var middle = target.Length - head - tail;
            if (middle > 0)
            {
                inst.WriteByte(1); // ADD, size follows
                WriteInt(inst, middle);
                data.Write(target, head, middle);
            }
            if (tail > 0)
            {
                inst.WriteByte(19);
                WriteInt(inst, tail);
                WriteInt(addr, source.Length - tail);
            }

            var window = new MemoryStream();
            WriteInt(window, target.Length);
            window.WriteByte(0);
            WriteInt(window, (int)data.Length);
            WriteInt(window, (int)inst.Length);
            WriteInt(window, (int)addr.Length);
            data.WriteTo(window);
            inst.WriteTo(window);
            addr.WriteTo(window);

            var delta = new MemoryStream();
            delta.Write(new byte[] { 0xD6, 0xC3, 0xC4, 0x00, 0x00 }, 0, 5);
            delta.WriteByte(1); // VCD_SOURCE
            WriteInt(delta, source.Length);
            WriteInt(delta, 0);
            WriteInt(delta, (int)window.Length);
            window.WriteTo(delta);
            return delta.ToArray();
        }

        private static void WriteInt(Stream stream, int value)
        {
            var bytes = new Stack<byte>();
            bytes.Push((byte)(value & 0x7F));
            while ((value >>= 7) > 0)
                bytes.Push((byte)(0x80 | (value & 0x7F)));
            foreach (var b in bytes)
                stream.WriteByte(b);
        }
    }
}
