/*
 * Encrypts and decrypts strings with Triple DES, using a key and IV built from fixed strings, each
 * character cast to one byte. Encrypt returns the Base64 ciphertext of the UTF-8 bytes, and
 * Decrypt reverses both steps, so only Encrypt's output round-trips.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
// ReSharper disable once CheckNamespace

internal static class TripleDesCipher
{
    internal static string Encrypt(string s)
    {
        var tds = new TripleDESCryptoServiceProvider();
        // The 24 characters give a 192-bit key, and the 8-character IV matches the 64-bit block
        // size. Both methods must build identical arrays.
        var key = "9e/9n?7G258ESJ5}W42&8g]2".Select(p => (byte)p).ToArray();
        var iv = "aSd5e4!2".Select(p => (byte)p).ToArray();
        var ct = tds.CreateEncryptor(key, iv);

        var input = Encoding.UTF8.GetBytes(s);
        var result = ct.TransformFinalBlock(input, 0, input.Length);
        return Convert.ToBase64String(result);
    }

    internal static string Decrypt(string s)
    {
        var tds = new TripleDESCryptoServiceProvider();
        var key = "9e/9n?7G258ESJ5}W42&8g]2".Select(p => (byte)p).ToArray();
        var iv = "aSd5e4!2".Select(p => (byte)p).ToArray();
        var ct = tds.CreateDecryptor(key, iv);

        // Invalid Base64 throws FormatException. Ciphertext that is altered or produced with other
        // keys usually fails padding checks with a CryptographicException.
        var input = Convert.FromBase64String(s);
        var result = ct.TransformFinalBlock(input, 0, input.Length);
        return Encoding.UTF8.GetString(result);
    }
}
