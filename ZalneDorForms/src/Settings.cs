/*
 * Declares a settings key enum and the audio player interface, which takes generated wave data
 * through Write and raises events once the player is loaded and once playback finishes.
 */
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using Plugin.Settings;

namespace ZalneDorForms
{
    public enum Settings
    {
        SoundSetting
    }

    public interface IAudioUtility
    {
        void Initialise();
        bool Write(DorviLix.PCL.Audio.WaveGenerator waveGen);
        void Start();
        void Stop();
        void Kill();
        void LoadPlayer();
        event NullReturnEvent Loaded;
        event NullReturnEvent PlaybackFinished;
    }
}
