/*
 * Converts between a string and an AES-encrypted byte array with a key and IV given by the caller.
 * A round trip needs the same key and IV on both sides. Both methods throw ArgumentNullException
 * for null and for empty input alike. Aes.Create uses CBC mode with PKCS7 padding by default, and
 * the stream reader and writer handle the text as UTF-8.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal static class AesCipher
{
    public static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        if (cipherText == null || cipherText.Length == 0)
        {
            throw new ArgumentNullException("cipherText");
        }
        if (Key == null || Key.Length == 0)
        {
            throw new ArgumentNullException("Key");
        }
        if (IV == null || IV.Length == 0)
        {
            throw new ArgumentNullException("IV");
        }

        string plaintext = null;

        using (Aes aesAlg = Aes.Create())
        {
            // AES accepts a key of 16, 24 or 32 bytes and an IV of 16 bytes; other lengths make
            // these setters throw a CryptographicException.
            aesAlg.Key = Key;
            aesAlg.IV = IV;


            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }

    public static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
    {
        if (plainText == null || plainText.Length <= 0)
        {
            throw new ArgumentNullException("plainText");
        }
        if (Key == null || Key.Length == 0)
        {
            throw new ArgumentNullException("Key");
        }
        if (IV == null || IV.Length == 0)
        {
            throw new ArgumentNullException("IV");
        }

        byte[] encrypted;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;


            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {

                        swEncrypt.Write(plainText);
                    }
                    // The array is read only after the writer is disposed: disposal closes the
                    // CryptoStream, which writes the final padded block, and ToArray still works
                    // on a closed MemoryStream.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        return encrypted;
    }
}
