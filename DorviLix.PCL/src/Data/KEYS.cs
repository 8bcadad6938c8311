namespace DorviLix.PCL.Data
{
    /// <summary>
    /// Structure representing the keys of application settings.
    /// </summary>
    public struct KEYS
    {
        /// <summary>
        /// Setting defining whether audio is enabled of disabled.
        /// </summary>
        public const string SOUND_KEY = "SOUNDEFFECTS";

        /// <summary>
        /// Game difficulty setting for Stave games.
        /// </summary>
        public const string STAVE_DIFFICULTY = "STAVEDIFFICULTY";
        /// <summary>
        /// Setting declaring which clefs are to be included for Stave games.
        /// </summary>
        public const string STAVE_CLEFS = "STAVECLEFS";
        /// <summary>
        /// Game difficulty setting for Rhythm games.
        /// </summary>
        public const string RHYTHM_DIFFICULTY = "RHYTHMDIFFICULTY";
    }
}
