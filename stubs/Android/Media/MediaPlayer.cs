// Stand-in for Android.Media.MediaPlayer: plays a WAV file by writing one line that names it and
// its length, and raises Completion on the UI thread once that length has passed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.OS;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        readonly object gate = new object();
        string source;
        double lengthSeconds;
        double positionSeconds;
        Stopwatch playing;
        Timer completionTimer;
        int playCount;

        public event EventHandler Prepared;

        public event EventHandler Completion;

        public void SetDataSource(string path)
        {
            source = path;
        }

        /// <summary>
        /// The offset and length are ignored, so the whole file at the descriptor's path plays,
        /// where Android plays only that byte range.
        /// </summary>
        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            source = fd.Path;
        }

        /// <summary>
        /// Reads the source's length from its WAV header and raises Prepared at once.
        /// </summary>
        public void Prepare()
        {
            if (source == null)
                throw new InvalidOperationException("Prepare called before SetDataSource");
            // Only a PCM WAV file is read, and any other file throws IOException, while Android's
            // player takes many formats.
            lengthSeconds = ReadWaveLength(source);
            positionSeconds = 0;
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Plays from the current position; a player already playing goes on as it is.
        /// </summary>
        public void Start()
        {
            lock (gate)
            {
                if (source == null || playing != null)
                    return;
                if (positionSeconds >= lengthSeconds)
                    positionSeconds = 0;
                Console.WriteLine("\u266a playing {0} ({1:0.00} s)", Path.GetFileName(source), lengthSeconds);
                Play();
            }
        }

        void Play()
        {
            playing = Stopwatch.StartNew();
            int play = ++playCount;
            double remaining = lengthSeconds - positionSeconds;
            completionTimer = new Timer(_ => Complete(play), null, TimeSpan.FromSeconds(remaining), Timeout.InfiniteTimeSpan);
        }

        public void Pause()
        {
            Halt();
        }

        public void Stop()
        {
            // Unlike Android, a stopped player can Start again from the beginning without another
            // Prepare.
            Halt();
            lock (gate)
            {
                positionSeconds = 0;
            }
        }

        public void SeekTo(int msec)
        {
            lock (gate)
            {
                bool wasPlaying = playing != null;
                Halt();
                positionSeconds = Math.Min(msec / 1000.0, lengthSeconds);
                if (wasPlaying)
                    Play();
            }
        }

        public void Reset()
        {
            Halt();
            lock (gate)
            {
                source = null;
                lengthSeconds = 0;
                positionSeconds = 0;
            }
        }

        public void Release()
        {
            // Release only resets, so the player stays usable, where Android's released player
            // can't be used again.
            Reset();
        }

        void Halt()
        {
            lock (gate)
            {
                if (playing == null)
                    return;
                positionSeconds = Math.Min(positionSeconds + playing.Elapsed.TotalSeconds, lengthSeconds);
                playing = null;
                playCount++;
                completionTimer.Dispose();
            }
        }

        void Complete(int play)
        {
            lock (gate)
            {
                if (play != playCount)
                    return;
                playing = null;
                positionSeconds = lengthSeconds;
                completionTimer.Dispose();
            }
            // Android raises Completion on the app's UI thread.
            Looper.MainLooper.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Length in seconds of a PCM WAV file: its data chunk's size over its byte rate.
        /// </summary>
        static double ReadWaveLength(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.BaseStream.Seek(12, SeekOrigin.Begin);
                uint byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    uint size = reader.ReadUInt32();
                    if (id == "fmt ")
                    {
                        reader.BaseStream.Seek(8, SeekOrigin.Current);
                        byteRate = reader.ReadUInt32();
                        reader.BaseStream.Seek(size - 12, SeekOrigin.Current);
                    }
                    else if (id == "data")
                    {
                        if (byteRate == 0)
                            break;
                        return (double)size / byteRate;
                    }
                    else
                    {
                        reader.BaseStream.Seek(size, SeekOrigin.Current);
                    }
                }
            }
            throw new IOException(path + " is not a PCM WAV file");
        }
    }
}
