/*
 * Encrypts log text with a fixed RSA public key, using a single static instance built by the
 * static constructor. EncryptMessage turns the text into UTF-16 bytes and encrypts them in 86-byte
 * blocks with OAEP padding. It then joins the Base64 form of each encrypted block with no
 * separator.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace AldeNo
{
    public class RSAEncrytor
    {
        public static RSAEncrytor Instance;

        /// <summary>
        /// Holds only a modulus and an exponent, so this object can encrypt but not decrypt.
        /// </summary>
        private const string _PublicKey = @"<RSAKeyValue><Modulus>mzcShtH1q0wDd/CxlGH7HwW6hh/CXHtCMdHCZabUHP0aFcxVajw1l8ObeL340dgrBWPO4INt3ClE89cY68AIDwIef1W7c4RcPNe5Ckpl2Vy6gPaK1hjbr1ugnG1FL/a1M6kaHmoM8wul6ac6VbX+aUIo3hLk/KLoeZwi9lGwsq0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const int _KeySize = 1024;
        /// <summary>
        /// Largest OAEP (SHA-1) input for a 128-byte key: 128 − 2·20 − 2 = 86 bytes, which is 43
        /// UTF-16 characters.
        /// </summary>
        private const int _EncryptableBytes = 86;
        private const bool _DoOAEPPadding = true;

        private UnicodeEncoding _ByteConverter;

        private RSACryptoServiceProvider _RSA;


        static RSAEncrytor()
        {
            Instance = new RSAEncrytor();
        }

        private RSAEncrytor()
        {
            this._ByteConverter = new UnicodeEncoding();

            this._RSA = new RSACryptoServiceProvider(_KeySize);
            // Replaces the generated key pair with the fixed public key.
            this._RSA.FromXmlString(_PublicKey);


        }

        public string EncryptMessage(string msg)
        {
            try
            {
                string finalString = string.Empty;
                byte[] rawChars = this._ByteConverter.GetBytes(msg);
                byte[] encryptedBytes = new byte[_EncryptableBytes];

                // Example: 100 characters give 200 bytes, so 2 full blocks plus a 28-byte
                // remainder, producing three 128-byte ciphertexts of 172 Base64 characters each.
                int parts = rawChars.Length / _EncryptableBytes;
                int remainder = rawChars.Length % _EncryptableBytes;

                for (int i = 0; i < parts; i++)
                {
                    // The same 86-byte buffer is refilled for every full block.
                    Buffer.BlockCopy(rawChars, _EncryptableBytes * i, encryptedBytes, 0, _EncryptableBytes);
                    finalString += Convert.ToBase64String(this._RSA.Encrypt(encryptedBytes, _DoOAEPPadding));
                }


                // An empty message gives zero parts and no remainder, so it returns an empty
                // string.
                if (remainder == 0) return finalString;

                encryptedBytes = new byte[remainder];
                Buffer.BlockCopy(rawChars, _EncryptableBytes * parts, encryptedBytes, 0, remainder);
                finalString += Convert.ToBase64String(this._RSA.Encrypt(encryptedBytes, _DoOAEPPadding));

                return finalString;
            }
            catch (Exception ex)
            {
                // On any failure, the unencrypted message is returned with the error text
                // appended.
                return msg + " Encrypte Error - " + ex.Message;
            }
        }
    }
}
