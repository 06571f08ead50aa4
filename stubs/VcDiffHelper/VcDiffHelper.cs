// Stand-in for the native VcDiffHelper wrapper: decodes VCDIFF (RFC 3284) deltas with the default
// code table and no secondary compression, in memory.
using System;
using System.IO;

namespace GameUpdateService.ExtendComponent
{
    public static class VcDiffHelper
    {
        public enum vcdiff_error
        {
            VCD_OK = 0,
            VCD_FILE_ERROR = 1,
            VCD_FORMAT_ERROR = 2,
            VCD_UNSUPPORTED = 3
        }

        private const int NearSize = 4, SameSize = 3;
        private const byte Noop = 0, Add = 1, Run = 2, Copy = 3;
        private static readonly (byte Type, byte Size, byte Mode)[,] CodeTable = BuildCodeTable();

        /// <summary>
        /// Applies the delta to the source file and writes the result to the target file.
        /// </summary>
        public static vcdiff_error Decode(string sourceFile, string deltaFile, string targetFile)
        {
            byte[] source, delta;
            try
            {
                source = File.ReadAllBytes(sourceFile);
                delta = File.ReadAllBytes(deltaFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return vcdiff_error.VCD_FILE_ERROR;
            }

            var target = new MemoryStream();
            var result = Decode(source, delta, target);
            if (result != vcdiff_error.VCD_OK)
                return result;
            try
            {
                File.WriteAllBytes(targetFile, target.ToArray());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return vcdiff_error.VCD_FILE_ERROR;
            }
            return vcdiff_error.VCD_OK;
        }

        private static vcdiff_error Decode(byte[] source, byte[] delta, MemoryStream target)
        {
            try
            {
                var pos = 0;
                if (delta.Length < 5 || delta[0] != 0xD6 || delta[1] != 0xC3 || delta[2] != 0xC4)
                    return vcdiff_error.VCD_FORMAT_ERROR;
                var hdrIndicator = delta[4];
                pos = 5;
                if ((hdrIndicator & 0x03) != 0)
                    return vcdiff_error.VCD_UNSUPPORTED; // secondary compressor or own code table
                if ((hdrIndicator & 0x04) != 0)
                    pos += ReadInt(delta, ref pos); // application header

                while (pos < delta.Length)
                {
                    var winIndicator = delta[pos++];
                    byte[] segment = null;
                    int segmentOffset = 0, segmentLength = 0;
                    if ((winIndicator & 0x03) != 0)
                    {
                        segmentLength = ReadInt(delta, ref pos);
                        segmentOffset = ReadInt(delta, ref pos);
                        segment = (winIndicator & 0x01) != 0 ? source : target.ToArray();
                        if ((long)segmentOffset + segmentLength > segment.Length)
                            return vcdiff_error.VCD_FORMAT_ERROR;
                    }

                    ReadInt(delta, ref pos); // length of the delta encoding
                    var windowLength = ReadInt(delta, ref pos);
                    if (delta[pos++] != 0)
                        return vcdiff_error.VCD_UNSUPPORTED; // compressed sections
                    var dataLength = ReadInt(delta, ref pos);
                    var instLength = ReadInt(delta, ref pos);
                    var addrLength = ReadInt(delta, ref pos);
                    if ((winIndicator & 0x04) != 0)
                        pos += 4; // adler32 of the target window
                    int data = pos, inst = data + dataLength, instEnd = inst + instLength, addr = instEnd, end = addr + addrLength;
                    if (end > delta.Length)
                        return vcdiff_error.VCD_FORMAT_ERROR;

                    var window = new byte[windowLength];
                    var here = 0;
                    var near = new int[NearSize];
                    var same = new int[SameSize * 256];
                    var nextSlot = 0;

                    while (inst < instEnd)
                    {
                        var code = delta[inst++];
                        for (var half = 0; half < 2; half++)
                        {
                            var (type, size, mode) = CodeTable[code, half];
                            if (type == Noop)
                                continue;
                            int length = size != 0 ? size : ReadInt(delta, ref inst);
                            if (here + length > windowLength)
                                return vcdiff_error.VCD_FORMAT_ERROR;
                            switch (type)
                            {
                                case Add:
                                    Array.Copy(delta, data, window, here, length);
                                    data += length;
                                    break;
                                case Run:
                                    for (var i = 0; i < length; i++)
                                        window[here + i] = delta[data];
                                    data++;
                                    break;
                                case Copy:
                                    var at = DecodeAddress(delta, ref addr, mode, segmentLength + here, near, same, ref nextSlot);
                                    for (var i = 0; i < length; i++, at++)
                                        window[here + i] = at < segmentLength ? segment[segmentOffset + at] : window[at - segmentLength];
                                    break;
                            }
                            here += length;
                        }
                    }

                    if (here != windowLength)
                        return vcdiff_error.VCD_FORMAT_ERROR;
                    target.Write(window, 0, windowLength);
                    pos = end;
                }
                return vcdiff_error.VCD_OK;
            }
            catch (IndexOutOfRangeException)
            {
                return vcdiff_error.VCD_FORMAT_ERROR;
            }
        }

        private static int DecodeAddress(byte[] delta, ref int addr, int mode, int here, int[] near, int[] same, ref int nextSlot)
        {
            int address;
            if (mode == 0)
                address = ReadInt(delta, ref addr);
            else if (mode == 1)
                address = here - ReadInt(delta, ref addr);
            else if (mode < 2 + NearSize)
                address = near[mode - 2] + ReadInt(delta, ref addr);
            else
                address = same[(mode - 2 - NearSize) * 256 + delta[addr++]];

            near[nextSlot] = address;
            nextSlot = (nextSlot + 1) % NearSize;
            same[address % (SameSize * 256)] = address;
            return address;
        }

        private static int ReadInt(byte[] buffer, ref int pos)
        {
            long value = 0;
            byte b;
            do
            {
                b = buffer[pos++];
                value = (value << 7) | (uint)(b & 0x7F);
                if (value > int.MaxValue)
                    throw new IndexOutOfRangeException();
            } while ((b & 0x80) != 0);
            return (int)value;
        }

        /// <summary>
        /// The default instruction code table of RFC 3284, section 5.6.
        /// </summary>
        private static (byte, byte, byte)[,] BuildCodeTable()
        {
            var table = new (byte, byte, byte)[256, 2];
            var i = 0;
            table[i++, 0] = (Run, 0, 0);
            for (byte size = 0; size <= 17; size++)
                table[i++, 0] = (Add, size, 0);
            for (byte mode = 0; mode < 9; mode++)
            {
                table[i++, 0] = (Copy, 0, mode);
                for (byte size = 4; size <= 18; size++)
                    table[i++, 0] = (Copy, size, mode);
            }
            for (byte mode = 0; mode < 6; mode++)
                for (byte addSize = 1; addSize <= 4; addSize++)
                    for (byte copySize = 4; copySize <= 6; copySize++)
                    {
                        table[i, 0] = (Add, addSize, 0);
                        table[i++, 1] = (Copy, copySize, mode);
                    }
            for (byte mode = 6; mode < 9; mode++)
                for (byte addSize = 1; addSize <= 4; addSize++)
                {
                    table[i, 0] = (Add, addSize, 0);
                    table[i++, 1] = (Copy, 4, mode);
                }
            for (byte mode = 0; mode < 9; mode++)
            {
                table[i, 0] = (Copy, 4, mode);
                table[i++, 1] = (Add, 1, 0);
            }
            return table;
        }
    }
}
