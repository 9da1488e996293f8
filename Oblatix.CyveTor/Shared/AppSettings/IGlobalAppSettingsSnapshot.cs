namespace Oblatix.CyveTor.Shared.AppSettings
{
    /// <summary>
    /// The program's settings as they stood at one moment.
    /// </summary>
    public interface IGlobalAppSettingsSnapshot
    {
        string DataDirectory { get; }

        string TempDirectory { get; }

        T GetOrDefault<T>(string key, T defaultValue = default);

        /// <summary>The value of the key; throws when the key has no value.</summary>
        T Get<T>(string key);
    }
}
