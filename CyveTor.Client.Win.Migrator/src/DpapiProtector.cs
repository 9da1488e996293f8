/*
 * Protects and unprotects text with Windows DPAPI for the current user, adding fixed entropy, and
 * keeps the result as Base64. TryUnprotect returns null when decryption fails, as when the data
 * was protected for another user or with other entropy.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal class DpapiProtector : ITextMapper
{
    byte[] _entropy;
    string entropyString = "jP9DUcgnA6H8yABfK1GY0";

    public DpapiProtector()
    {
        _entropy = Encoding.ASCII.GetBytes(entropyString);
    }

    public string Protect(string clearString)
    {
        var clearStringBytes = Encoding.ASCII.GetBytes(clearString);
        var protectedStringBytes = ProtectedData.Protect(clearStringBytes, _entropy, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(protectedStringBytes);
    }

    public string Unprotect(string protectedString)
    {
        var protectedStringBytes = Convert.FromBase64String(protectedString);
        var clearStringBytes = ProtectedData.Unprotect(protectedStringBytes, _entropy, DataProtectionScope.CurrentUser);
        return Encoding.ASCII.GetString(clearStringBytes);
    }

    /// <summary>
    /// Only CryptographicException is caught; text that isn't valid Base64 still throws
    /// FormatException.
    /// </summary>
    public string TryUnprotect(string protectedString)
    {
        try
        {
            return this.Unprotect(protectedString);
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
