// The other names under which the parts call the obfuscator's resource stream reader (StreamDecryptor, hidden
// resources: see README): each hands on to it.
using System.IO;

internal static class StreamWrapper
{
    public static MemoryStream Wrap(Stream source)
    {
        return StreamDecryptor.DecryptStream(source);
    }
}

internal static class StreamHelper
{
    public static MemoryStream bn(Stream source)
    {
        return StreamDecryptor.DecryptStream(source);
    }
}

internal static class ai
{
    public static MemoryStream bn(Stream source)
    {
        return StreamDecryptor.DecryptStream(source);
    }
}
