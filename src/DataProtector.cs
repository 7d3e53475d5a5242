/*
 * Wraps Windows DPAPI so a string becomes Base64 ciphertext tied to the current Windows user
 * account, and back again. Both directions pass the same fixed salt bytes as optional entropy.
 * TryUnprotect turns malformed Base64 or a failed decryption into null instead of an exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;

// ReSharper disable once CheckNamespace

// ReSharper disable InconsistentNaming

internal class DataProtector : MigrationLogic
{
    private readonly byte[] _salt;
    private const string _saltString = "Rtddj7hhfsdfHgtdf23T";

    public DataProtector()
    {
        // Unprotect only succeeds when it is given exactly the entropy bytes that Protect used, so
        // both calls share this one array.
        _salt = Encoding.Default.GetBytes(_saltString);
    }

    public string Protect(string s)
    {
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(s), _salt, DataProtectionScope.CurrentUser));
    }

    public string Unprotect(string s)
    {
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(s), _salt, DataProtectionScope.CurrentUser));
    }

    /// <summary>
    /// Only these two exception types become null. A null input still throws, because
    /// Convert.FromBase64String rejects null with ArgumentNullException.
    /// </summary>
    public string TryUnprotect(string s)
    {
        try
        {
            return Unprotect(s);
        }
        catch (CryptographicException)
        {
            return null;
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
