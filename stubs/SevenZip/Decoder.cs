// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder: decodes LZMA-alone data by
// handing the work on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private byte[] _Properties;

        /// <summary>
        /// The 5 LZMA property bytes (lc/lp/pb and dictionary size); longer arrays are cut.
        /// </summary>
        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new ArgumentException("LZMA properties need 5 bytes.", nameof(properties));
            _Properties = new byte[5];
            Array.Copy(properties, _Properties, 5);
        }

        /// <summary>
        /// Decodes outSize bytes from the input's current position into the output; inSize -1 (or
        /// more than is left) means up to the end of the input.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (_Properties == null)
                throw new InvalidOperationException("SetDecoderProperties was not called.");
            var left = inStream.CanSeek ? inStream.Length - inStream.Position : -1;
            if (inSize < 0 || (left >= 0 && inSize > left))
                inSize = left;

            using (var lzma = LzmaStream.Create(_Properties, inStream, inSize, outSize, true))
            {
                var buffer = new byte[81920];
                long written = 0;
                int read;
                while ((outSize < 0 || written < outSize) &&
                       (read = lzma.Read(buffer, 0, outSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, outSize - written))) > 0)
                {
                    outStream.Write(buffer, 0, read);
                    written += read;
                    progress?.SetProgress(inStream.CanSeek ? inStream.Position : 0, written);
                }
                if (outSize >= 0 && written != outSize)
                    throw new EndOfStreamException($"LZMA data ended after {written} of {outSize} bytes.");
            }
        }
    }
}
