// Stand-in for Xam.Plugins.Settings' ISettings: only the members the app calls.
namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Application settings that outlive the app.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Gets the saved value of key, or defaultValue when nothing is saved under it.
        /// </summary>
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// Saves value under key; returns true when the stored value changed.
        /// </summary>
        bool AddOrUpdateValue<T>(string key, T value);
    }
}
