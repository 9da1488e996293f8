/*
 * Encrypts and decrypts short strings with AES-CBC under one 256-bit key per data directory. E and
 * D both get the key through GetKey, which creates it on first use and then keeps it in memory
 * under a lock. The output of E is the only input D reads: the IV and cipher text joined into one
 * Base64 string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Oblatix.CyveTor.Shared.AppSettings;

namespace Oblatix.CyveTor.Common.Servers.Repositories
{
    /// <summary>
    /// Encrypts passwords with AES and a key of this installation, kept in the data directory (made on first use).
    /// An encrypted password is Base64 text of the initialization vector and the cipher text.
    /// </summary>
    public class PasswordProtector : IPE
    {
        private const string KeyFileName = "password.key";

        private readonly GlobalAppSettings _globalAppSettings;
        private readonly object _syncRoot = new object();
        private byte[] _key;

        public PasswordProtector(GlobalAppSettings globalAppSettings)
        {
            _globalAppSettings = globalAppSettings;
        }

        public string E(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = GetKey();
                // A fresh random IV on each call means the same password gives a different result
                // each time; D reads the IV back from the front of the data.
                aes.GenerateIV();
                var cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                // The IV comes first, then the cipher text. A five-byte password pads to one
                // 16-byte block, giving 16 + 16 = 32 bytes, which is 44 Base64 characters.
                var result = new byte[aes.IV.Length + cipherText.Length];
                aes.IV.CopyTo(result, 0);
                cipherText.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public string D(string text)
        {
            var data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = GetKey();
                // BlockSize is 128 bits, so the first 16 bytes are taken as the IV and the rest as
                // cipher text.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv));
            }
        }

        private byte[] GetKey()
        {
            lock (_syncRoot)
            {
                if (_key != null)
                {
                    return _key;
                }

                var dataDirectory = _globalAppSettings.GetSnapshot().DataDirectory ?? throw new InvalidOperationException("No data directory is set to keep the password key in.");
                var keyPath = Path.Combine(dataDirectory, KeyFileName);
                // A key is made only when the file is missing; if it is deleted, a new key is
                // written and passwords encrypted before can no longer be decrypted.
                if (!File.Exists(keyPath))
                {
                    Directory.CreateDirectory(dataDirectory);
                    File.WriteAllBytes(keyPath, RandomNumberGenerator.GetBytes(32));
                }

                return _key = File.ReadAllBytes(keyPath);
            }
        }
    }
}
