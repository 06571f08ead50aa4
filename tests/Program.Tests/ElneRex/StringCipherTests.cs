using System.Security.Cryptography;
using ElneRex.Settings;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class StringCipherTests
    {
        [Fact]
        public void SavedIdListRoundTripsThroughCipher()
        {
            const string savedIds = "[{\"UserId\":\"alice\"},{\"UserId\":\"bob\"}]";

            string stored = StringCipher.Encrypt(savedIds);

            Assert.DoesNotContain("alice", stored);
            Assert.NotEqual(stored, StringCipher.Encrypt(savedIds));
            Assert.Equal(savedIds, StringCipher.Decrypt(stored));
        }

        [Fact]
        public void AlteredTextDoesNotDecrypt()
        {
            var bytes = System.Convert.FromBase64String(StringCipher.Encrypt("alice"));
            bytes[bytes.Length - 1] ^= 0x5A;

            Assert.ThrowsAny<CryptographicException>(() => StringCipher.Decrypt(System.Convert.ToBase64String(bytes)));
        }
    }
}
