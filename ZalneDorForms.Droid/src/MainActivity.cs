/*
 * Sets up the Android host for a landscape-only Xamarin.Forms app and supplies the platform audio
 * services it looks up through DependencyService. AndroidRhythmAudioService turns a rhythm event
 * into a RIFF/WAVE file named rhythm_match.wav in the app data folder. AudioUtility's LoadPlayer
 * later opens that same path in a MediaPlayer, so the file must be written before it is loaded.
 * AndroidSoundEffectsService keeps four preloaded players for short game sounds. Both classes that
 * own players need Initialise before any other call, and Kill to release their players.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using ZalneDorForms.Droid;
using Xamarin.Forms;
using System.IO;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using DorviLix.PCL.Audio;
using DorviLix.PCL.Core;
using Android.Graphics.Drawables;
using Java.Lang;

namespace ZalneDorForms.Droid
{
    /// <summary>
    /// ConfigurationChanges lets rotation and screen-size changes reach the running activity
    /// instead of recreating it, so the loaded Forms app keeps its state.
    /// </summary>
    [Activity(Label = "ZalneDor", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // The tab and toolbar layouts are assigned before base.OnCreate, which is where
            // FormsAppCompatActivity reads them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            RequestedOrientation = ScreenOrientation.Landscape;
            // Services are registered before LoadApplication so that App and its pages can resolve
            // them through DependencyService during startup.
            DependencyService.Register<AudioUtility>();
            DependencyService.Register<AndroidSoundEffectsService>();
            DependencyService.Register<AndroidRhythmAudioService>();
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }

    public class AndroidRhythmAudioService : DorviLix.PCL.Core.IRhythmAudioService
    {
        /// <summary>
        /// Replaced on every WriteAndSetSource call; it holds the generator for the most recent
        /// event.
        /// </summary>
        DorviLix.PCL.Audio.WaveGenerator waveGen;
        public AndroidRhythmAudioService()
        {}
       
        public void Dispose()
        {}

        public void Play()
        {}

        public void Stop()
        {}

        /// <summary>
        /// bits picks both the generator's sample width and which data chunk type is read back. Any
        /// value other than 8 or 16 throws only after the header and format chunk are already
        /// written. Each call overwrites the same file.
        /// </summary>
        public void WriteAndSetSource(DorviLix.PCL.Rhythm.RhythmEvent rhEvent, int bits = 8)
        {
            waveGen = new DorviLix.PCL.Audio.WaveGenerator(bits);
            waveGen.Create(rhEvent);

            // Get data
            DorviLix.PCL.Audio.WaveHeader header = waveGen.header;
            DorviLix.PCL.Audio.WaveFormatChunk format = waveGen.format;
            DorviLix.PCL.Audio.WaveDataChunkBase data = waveGen.data;

            // Create file
            string filename = "rhythm_match.wav";
            // This is the same path that LoadPlayer reads, so the two classes share the file by
            // name.
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath
                           (System.Environment.SpecialFolder.ApplicationData), filename);
            // If we already have the file, we should delete it anyway to prevent pileup
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);

            // Create file
            System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew);
            // The earlier delete is required because FileMode.CreateNew throws if the file already
            // exists.
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

            // Write the header
            bw.Write(header.sGroupID.ToCharArray());    // Always 4 bytes, no endianess issues
            bw.Write(header.dwFileLength);              // Won't know this yet, come back later
            bw.Write(header.sRiffType.ToCharArray());   // Always 4 bytes, no endianess issues
            // Write the format chunk
            bw.Write(format.sChunkID.ToCharArray());    // Always 4 bytes, no endianess issues
            // Format fields go out in the fixed WAVE order, and BinaryWriter writes multi-byte
            // integers little-endian, as the format expects.
            bw.Write(format.dwChunkSize);
            bw.Write(format.wFormatTag);
            bw.Write(format.wChannels);
            bw.Write(format.dwSamplesPerSec);
            bw.Write(format.dwAvgBytesPerSec);
            bw.Write(format.wBlockAlign);
            bw.Write(format.wBitsPerSample);
            // Write the data chunk
            bw.Write(data.sChunkID.ToCharArray());      // Always 4 bytes, no endianess issues
            bw.Write(data.dwChunkSize);
            if (bits == 8)
            {
                WaveDataChunk8 dataChunk = data as WaveDataChunk8;
                // 8-bit samples take one byte each, so a chunk of 1,000 samples adds 1,000 bytes.
                foreach (byte dataPoint in dataChunk.dataList)
                {
                    bw.Write(dataPoint);
                }
            }
            else if (bits == 16)
            {
                WaveDataChunk16 dataChunk = data as WaveDataChunk16;
                // 16-bit samples take two bytes each, little-endian, so 1,000 samples add 2,000
                // bytes.
                foreach (Int16 dataPoint in dataChunk.dataList)
                {
                    bw.Write(dataPoint);
                }
            }
            else
            {
                throw new System.ArgumentException("Bits need to be 8 or 16. Argument bits is " + bits);
            }

            // Once all data is written the stream length is final, so the RIFF size at offset 4 is
            // patched here. It excludes the 8-byte RIFF ID and size field, so a 2,044-byte file
            // stores 2,036.
            bw.Seek(4, System.IO.SeekOrigin.Begin);
            uint filesize = (uint)bw.BaseStream.Length;
            bw.Write(filesize - 8);

            // Disposing the writer flushes its bytes and closes the underlying stream.
            bw.Dispose();
            fs.Close();
        }
    }

    public class AudioUtility : IAudioUtility
    {
        /// <summary>
        /// Created by Initialise and released by Kill; every other member assumes it exists, so
        /// Initialise must run first.
        /// </summary>
        Android.Media.MediaPlayer mediaplayer;
        public event NullReturnEvent Loaded;
        public event NullReturnEvent PlaybackFinished;

        public void Initialise()
        {
            mediaplayer = new Android.Media.MediaPlayer();
            // Android's Prepared and Completion callbacks are forwarded as the interface's
            // parameterless events.
            mediaplayer.Prepared += MediaLoaded;
            mediaplayer.Completion += MediaEnded;
        }

        void MediaEnded(object sender, System.EventArgs e)
        {
            PlaybackFinished?.Invoke();
        }

        void MediaLoaded(object sender, System.EventArgs e)
        {
            Loaded?.Invoke();
        }

        public void Start()
        {
            // Rewinding first makes Start always play from the beginning, including after Stop has
            // left the player paused midway.
            mediaplayer.SeekTo(0);
            mediaplayer.Start();
        }

        public void Stop()
        {
            // Pause keeps the player prepared, so Start can resume it without another Prepare,
            // which MediaPlayer.Stop would require. Completion does not fire for a manual stop, so
            // PlaybackFinished is raised here directly.
            mediaplayer.Pause();
            MediaEnded(null, null);
        }

        /// <summary>
        /// With the error flag set to true, any call to Write fails at compile time.
        /// </summary>
        [Obsolete("Use the WriteAndSetSource(...) on a class that implements IRhythmAudioService instead.", true)]
        public bool Write(WaveGenerator waveGen)
        {
            // Any exception while writing the file or preparing the player is swallowed and
            // reported as false.
            try
            {
                // Get data
                WaveHeader header = waveGen.header;
                WaveFormatChunk format = waveGen.format;
                WaveDataChunkBase data = waveGen.data;

                // Create file
                string filename = "rhythm_match.wav";
                string path = System.IO.Path.Combine(System.Environment.GetFolderPath
                               (System.Environment.SpecialFolder.ApplicationData), filename);
                // If we already have the file, we should delete it anyway to prevent pileup
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);

                // Create file
                System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew);
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

                // Write the header
                bw.Write(header.sGroupID.ToCharArray());    // Always 4 bytes, no endianess issues
                bw.Write(header.dwFileLength);              // Won't know this yet, come back later
                bw.Write(header.sRiffType.ToCharArray());   // Always 4 bytes, no endianess issues
                // Write the format chunk
                bw.Write(format.sChunkID.ToCharArray());    // Always 4 bytes, no endianess issues
                bw.Write(format.dwChunkSize);
                bw.Write(format.wFormatTag);
                bw.Write(format.wChannels);
                bw.Write(format.dwSamplesPerSec);
                bw.Write(format.dwAvgBytesPerSec);
                bw.Write(format.wBlockAlign);
                bw.Write(format.wBitsPerSample);
                // Write the data chunk
                bw.Write(data.sChunkID.ToCharArray());      // Always 4 bytes, no endianess issues
                bw.Write(data.dwChunkSize);

                foreach (Int16 dataPoint in (data as WaveDataChunk16).dataList)
                {
                    byte bit = (byte)dataPoint;
                    bw.Write(bit);
                }

                bw.Seek(4, System.IO.SeekOrigin.Begin);
                uint filesize = (uint)bw.BaseStream.Length;
                bw.Write(filesize - 8);

                bw.Dispose();
                fs.Close();

                // Reset returns the player to the idle state, the only state in which
                // SetDataSource is accepted.
                mediaplayer.Reset();
                mediaplayer.SetDataSource(path);
                mediaplayer.Prepare();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Kill()
        {
            // After Release the player cannot be used again; Initialise must create a new one
            // before Start or LoadPlayer.
            mediaplayer.Stop();
            mediaplayer.Reset();
            mediaplayer.Release();
        }

        public void LoadPlayer()
        {
            // Reset runs before the existence check, so when no file has been written the player
            // is left idle with no source.
            mediaplayer.Reset();
            string filename = "rhythm_match.wav";
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath
                           (System.Environment.SpecialFolder.ApplicationData), filename);
            if (!System.IO.File.Exists(path))
                return;
            mediaplayer.SetDataSource(path);
            // Prepare is synchronous, so the player is ready to Start as soon as this returns.
            mediaplayer.Prepare();
        }
    }

    public class AndroidSoundEffectsService : DorviLix.PCL.Core.ISoundEffectAudioService
    {
        /// <summary>
        /// Defaults to false, so PlaySound stays silent until SetSound(true) is called.
        /// </summary>
        bool soundEnabled;
        Android.Media.MediaPlayer highPing;
        Android.Media.MediaPlayer lowPing;
        Android.Media.MediaPlayer incorrect;
        Android.Media.MediaPlayer gameOver;

        public void Initialise()
        {
            highPing = new Android.Media.MediaPlayer();
            lowPing = new Android.Media.MediaPlayer();
            incorrect = new Android.Media.MediaPlayer();
            gameOver = new Android.Media.MediaPlayer();
            Android.Content.Res.AssetManager assets = Android.App.Application.Context.Assets;

            // Assets must be stored uncompressed for OpenFd; the offset and length select the file
            // inside the package. Each descriptor is closed once its player has taken it.
            var fd = assets.OpenFd("ens_high_countdown.wav");
            highPing.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
            fd.Close();
            var fd2 = assets.OpenFd("ens_low_countdown.wav");
            lowPing.SetDataSource(fd2.FileDescriptor, fd2.StartOffset, fd2.Length);
            fd2.Close();
            var fd3 = assets.OpenFd("ens_incorrect.wav");
            incorrect.SetDataSource(fd3.FileDescriptor, fd3.StartOffset, fd3.Length);
            fd3.Close();
            var fd4 = assets.OpenFd("ens_gameover.wav");
            gameOver.SetDataSource(fd4.FileDescriptor, fd4.StartOffset, fd4.Length);
            fd4.Close();
            // All four players are prepared synchronously here, so PlaySound can start any of them
            // immediately.
            highPing.Prepare();
            lowPing.Prepare();
            incorrect.Prepare();
            gameOver.Prepare();
        }

        public void PlaySound(DorviLix.PCL.Games.EnsembleSoundEffect sound)
        {
            if (!soundEnabled)
                return;
            // Any value outside these four cases is ignored.
            switch (sound)
            {
                case DorviLix.PCL.Games.EnsembleSoundEffect.Incorrect:
                    incorrect.Start();
                    break;
                case DorviLix.PCL.Games.EnsembleSoundEffect.GameOver:
                    gameOver.Start();
                    break;
                case DorviLix.PCL.Games.EnsembleSoundEffect.CountdownHigh:
                    highPing.Start();
                    break;
                case DorviLix.PCL.Games.EnsembleSoundEffect.CountdownLow:
                    lowPing.Start();
                    break;
                default:
                    break;
            }
        }

        public void Kill()
        {
            // The null-conditional calls make Kill skip any player that Initialise never created.
            highPing?.Reset();
            highPing?.Release();
            lowPing?.Reset();
            lowPing?.Release();
            incorrect?.Reset();
            incorrect?.Release();
            gameOver?.Reset();
            gameOver?.Release();
        }

        public void SetSound(bool isEnabled)
        {
            soundEnabled = isEnabled;
        }
    }
}
