/*
 * Hashes streams and files with SHA-1 to check them against expected hex digests, and unpacks
 * LZMA-compressed files. ComputeHash feeds CompareHash, which EqualsFileHash uses for a path;
 * MakeFileHash returns the digest of a path, and DeCompressFiles writes the decoded output file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SevenZip.Compression.LZMA;

namespace GameUpdateService.Helpers
{
    /// <summary>
    /// 파일 패치 헬퍼
    /// </summary>
    public class FilePatchHelper
    {
        public static string ComputeHash(Stream dataStream)
        {
            if (dataStream == null)
                return null;

            SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();
            // Digest bytes become uppercase hex with the dashes BitConverter inserts removed, e.g.
            // bytes 0A FF give "0AFF"; a SHA-1 digest gives 40 characters.
            return BitConverter.ToString(sha1Provider.ComputeHash(dataStream)).Replace("-", string.Empty);
        }

        public static bool CompareHash(Stream origin, string sourceHexHash)
        {
            string originHash = ComputeHash(origin);

            if (string.IsNullOrEmpty(originHash) || string.IsNullOrEmpty(sourceHexHash))
                return false;

            // Case is ignored, so a lowercase expected digest still matches the uppercase computed
            // one.
            return (string.Equals(sourceHexHash, originHash, StringComparison.OrdinalIgnoreCase));
        }

        public static bool EqualsFileHash(string filePath, string fileHash)
        {
            if (fileHash == null)
                return false;

            try
            {
                using (var fileStram = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (CompareHash(fileStram, fileHash))
                    {
                        return true;
                    }
                }
            }
            catch (IOException e)
            {
                // A missing file raises FileNotFoundException, which is an IOException, so it is
                // logged and reported as a mismatch; other exception types, such as access denial,
                // propagate to the caller.
                AldeNo.Logger.Instance.Error(e);
                return false;
            }
            
            return false;
        }

        public static string MakeFileHash(string filePath)
        {
            // Unlike EqualsFileHash, a missing or unreadable file throws here instead of returning
            // a value.
            using (var fileStram = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ComputeHash(fileStram);
            }
        }

        public static void DeCompressFiles(string inputFile, string outputFile)
        {
            try
            {
                Decoder decoder = new Decoder();

                using (FileStream fileStm = new FileStream(inputFile, FileMode.Open))
                {
                    // Create truncates an existing output file, so no old trailing bytes remain.
                    using (FileStream fileOut = new FileStream(outputFile, FileMode.Create))
                    {
                        byte[] properties = new byte[4096];
                        // The header is read in order: five LZMA property bytes, then an
                        // eight-byte uncompressed length read in the machine's byte order;
                        // decoding continues from the stream position after these 13 bytes.
                        fileStm.Read(properties, 0, 5);

                        byte[] Buffer = new byte[4096];
                        fileStm.Read(Buffer, 0, 8);
                        long NewSize = BitConverter.ToInt64(Buffer, 0);

                        decoder.SetDecoderProperties(properties);
                        decoder.Code(fileStm, fileOut, fileStm.Length, NewSize, null);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and passed on, so the caller reports the failed decompression.
                AldeNo.Logger.Instance.Error(e);
                throw;
            }
        }
    }
}
