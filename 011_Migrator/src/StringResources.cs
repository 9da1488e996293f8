using System;

/// <summary>
/// The program's table of texts. The table is an obfuscated embedded resource that is not in the repository, and it
/// stays hidden: every text asked for fails here.
/// </summary>
internal static class StringResources
{
    public static string GetString(int index)
    {
        throw new InvalidOperationException($"Text {index} is hidden: the program's obfuscated text table is not in the repository.");
    }
}
