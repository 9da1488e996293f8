/*
 * Wraps Rijndael with a key and IV built from fixed strings, one byte per character: Encrypt takes
 * Base64 text and returns the cipher bytes as ASCII text, and Decrypt reverses those steps.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class StringCipher
{
    internal static string Encrypt(string clearText)
    {
        var rij = Rijndael.Create();
        byte[] key = "jP9DUcgnA6H8yABfK1GY0".Select(c => (byte)c).ToArray();
        byte[] initVector = "6i7NelnUIfk".Select(c => (byte)c).ToArray();
        ICryptoTransform rijndaelEncrypt = rij.CreateEncryptor(key, initVector);
        // Input must be Base64; other text makes FromBase64String throw.
        byte[] clear = Convert.FromBase64String(clearText);
        byte[] encrypted = rijndaelEncrypt.TransformFinalBlock(clear, 0, clear.Length);
        return Encoding.ASCII.GetString(encrypted);
    }

    internal static string Decrypt(string encryptedData)
    {
        var rij = Rijndael.Create();
        byte[] key = "jP9DUcgnA6H8yABfK1GY0".Select(c => (byte)c).ToArray();
        byte[] initVector = "6i7NelnUIfk".Select(c => (byte)c).ToArray();
        ICryptoTransform rijndaelDecrypt = rij.CreateDecryptor(key, initVector);
        byte[] encrypted = Encoding.ASCII.GetBytes(encryptedData);
        // Output comes back as Base64, matching what Encrypt accepts.
        return Convert.ToBase64String(rijndaelDecrypt.TransformFinalBlock(encrypted, 0, encrypted.Length));
    }
}
