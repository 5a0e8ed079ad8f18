/*
 * Hashing and the cipher of config.dat: salted SHA-256 as lower-case hex, and readers/writers that
 * decrypt/encrypt a stream with AES, its key and IV derived from a fixed pass phrase.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace teldavik.dns.Utils
{
    public static class Crypto
    {
        /// <summary>
        /// Pass phrase and salt the config.dat key and IV are derived from.
        /// </summary>
        private const string s_passPhrase = "teldavik.dns.config";
        private static readonly byte[] s_keySalt = Encoding.UTF8.GetBytes("teldavik.dns.salt");

        /// <summary>
        /// SHA-256 of rawData followed by salt, as 64 lower-case hex digits.
        /// </summary>
        public static string computeSha256Hash(string rawData, string salt)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData + salt));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in bytes)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        private static SymmetricAlgorithm createCipher()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(s_passPhrase, s_keySalt, 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }

        /// <summary>
        /// Reads the clear bytes of an encrypted stream; closing the reader closes the stream.
        /// </summary>
        public static BinaryReader getStreamReader(Stream stream)
        {
            return new BinaryReader(new CryptoStream(stream, createCipher().CreateDecryptor(), CryptoStreamMode.Read));
        }

        /// <summary>
        /// Encrypts what is written into the stream; closing the writer writes the last block.
        /// </summary>
        public static BinaryWriter getStreamWriter(Stream stream)
        {
            return new BinaryWriter(new CryptoStream(stream, createCipher().CreateEncryptor(), CryptoStreamMode.Write));
        }
    }
}
