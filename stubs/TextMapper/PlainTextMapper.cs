// Stand-in for Windows DPAPI (outside code, Windows only), with which the migrator's own DpapiProtector (ITextMapper)
// protects texts for the current user. This mapper protects nothing: a text is kept as its UTF-8 bytes in Base64. It
// is compiled into the migrator, which chooses it in place of DpapiProtector where the system is not Windows.
using System;
using System.Text;

internal class PlainTextMapper : ITextMapper
{
    public string Protect(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public string Unprotect(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    public string TryUnprotect(string text)
    {
        try
        {
            return Unprotect(text);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
