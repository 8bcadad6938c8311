using DorviLix.PCL.Games;

namespace DorviLix.PCL.Core
{
    /// <summary>
    /// Container that abstracts the constant values, including character strings.
    /// </summary>
    public struct Constants
    {
        /// <summary>
        /// Character representing a correct response.
        /// </summary>
        public const string CHAR_CORRECT = "B";
        /// <summary>
        /// Character representing an incorrect response.
        /// </summary>
        public const string CHAR_INCORRECT = "A";
        /// <summary>
        /// Character representing no response.
        /// </summary>
        public const string CHAR_BLANK = "C";
    }

    /// <summary>
    /// Game difficulty setting.
    /// </summary>
    public enum DifficultyLevel
    {
        /// <summary>
        /// Lowest level of challenge.
        /// </summary>
        Basic,
        /// <summary>
        /// Medium level of challenge.
        /// </summary>
        Intermediate,
        /// <summary>
        /// Highest level of challenge.
        /// </summary>
        Expert
    }

    /// <summary>
    /// State of the DorviLix instance.
    /// </summary>
    public enum LayoutState
    {
        /// <summary>
        /// DorviLix initialisation.
        /// </summary>
        Pregame,
        /// <summary>
        /// Audible countdown synchronised to a visual indicator.
        /// </summary>
        Countdown,
        /// <summary>
        /// Game in play, responding to user input.
        /// </summary>
        Running,
        /// <summary>
        /// End-of-game feedback, awaiting user input before going to GameDefault.
        /// </summary>
        Postgame
    }

 /// <summary>
 /// Strategy decorator pattern describing the audible driver.
 /// <para>
 /// Supporting four platforms:
 /// </para>
 /// <para>- iOS</para>
 /// <para>- Android</para>
 /// <para>- Windows 8.1</para>
 /// <para>- Windows Phone 8.1</para>
 /// </summary>
public interface ISoundEffectAudioService
{
   /// <summary>
   /// Turns sound effects on or off.
   /// </summary>
   void SetSound(bool isEnabled);

   /// <summary>
   /// Prepares the platform's audio resources before any call to PlaySound.
   /// </summary>
   void Initialise();

   /// <summary>
   /// Plays one of the sound effects listed in EnsembleSoundEffect.
   /// </summary>
   void PlaySound(EnsembleSoundEffect soundEffect);

   /// <summary>
   /// Stops playback and releases the platform's audio resources.
   /// </summary>
   void Kill();
}

    /// <summary>
    /// Represents the audio service for rhythm games.
    /// <para>
    /// The service supports for platforms:
    /// </para>
    /// <para>- iOS</para>
    /// <para>- Android</para>
    /// <para>- Windows 8.1</para>
    /// <para>- Windows Phone 8.1</para>
    /// </summary>
    public interface IRhythmAudioService
    {
        /// <summary>
        /// Writes a WAV stream based on the given Rhythm Event and an audio bit-depth.
        /// </summary>
        void WriteAndSetSource(Rhythm.RhythmEvent rhEvent, int bits = 8);

        /// <summary>
        /// Play the currently written stream after calculating the rate of playback.
        /// </summary>
        void Play();

        /// <summary>
        /// Immediately stop the currently playing audio stream.
        /// </summary>
        void Stop();

        /// <summary>
        /// Release all container objects.
        /// </summary>
        void Dispose();
    }
}
