namespace ZalneDorForms
{
    /// <summary>
    /// Sound Effects utility used to initialise and play sound files.
    /// </summary>
    public interface ISoundEffectsUtility
    {
        /// <summary>
        /// Initialise all needed sound files.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Main method to call to play a sound.
        /// </summary>
        /// <param name="sound"></param>
        void PlaySound(SoundEffect sound);

        /// <summary>
        /// Kill method to clean up any sounds that might be unused.
        /// </summary>
        void Kill();
    }

    /// <summary>
    /// Values passed to ISoundEffectsUtility.PlaySound. CountdownHigh and CountdownLow are two
    /// distinct countdown cues, separate from the result sounds.
    /// </summary>
    public enum SoundEffect
    {
        Correct,
        Incorrect,
        GameOver,
        CountdownHigh,
        CountdownLow
    }
}
