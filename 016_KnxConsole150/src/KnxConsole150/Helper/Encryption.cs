using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace KnxConsole150.Helper
{
    /// <summary>
    /// Encrypts router passphrases and keyring passwords for storage in the database (AES-256-CBC,
    /// random IV in front of the ciphertext, base64). The key is made once per user and kept in
    /// KnxConsole150/storage.key under the local application data folder.
    /// </summary>
    class Encryption
    {
        private static readonly object keyLock = new object();

        private static byte[] getKey()
        {
            lock (keyLock)
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "KnxConsole150");
                string keyFile = Path.Combine(folder, "storage.key");
                if (!File.Exists(keyFile))
                {
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
                    if (!OperatingSystem.IsWindows())
                    {
                        File.SetUnixFileMode(keyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                    }
                }
                return File.ReadAllBytes(keyFile);
            }
        }

        /// <summary>
        /// Null stays null.
        /// </summary>
        internal string Encrypt(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = getKey();
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
                byte[] stored = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, stored, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, stored, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(stored);
            }
        }

        /// <summary>
        /// Returns null for text that can't be decrypted, unless throwOnError is set.
        /// </summary>
        internal string Decrypt(string cipherText, bool throwOnError)
        {
            try
            {
                byte[] stored = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = getKey();
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(stored, 0, iv, 0, 16);
                    byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(stored, 16, stored.Length - 16), iv);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                if (throwOnError)
                {
                    throw;
                }
                return null;
            }
        }
    }
}
