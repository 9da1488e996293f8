using System;

/// <summary>
/// The program's table of constants. The table is an obfuscated embedded resource that is not in the repository, and it
/// stays hidden: every value asked for fails here.
/// </summary>
internal static class Constants
{
    public static int GetInt(int index)
    {
        throw new InvalidOperationException($"Constant {index} is hidden: the program's obfuscated constant table is not in the repository.");
    }
}
