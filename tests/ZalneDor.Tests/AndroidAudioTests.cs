/*
 * Checks that the Android rhythm audio service turns a generated rhythm event into a mono PCM WAV
 * file in the app-data folder, and that it refuses a 12-bit request. The 44-byte header is read
 * field by field and compared with the WAV layout and with a WaveGenerator fed the same event.
 */
using System;
using System.IO;
using DorviLix.PCL.Audio;
using DorviLix.PCL.Core;
using DorviLix.PCL.Rhythm;
using Xunit;
using ZalneDorForms.Droid;

namespace ZalneDor.Tests
{
    public class AndroidAudioTests
    {
        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        public void RhythmIsWrittenAsAWaveFile(int bits)
        {
            RhythmEvent evt = new RhythmGenerator(DifficultyLevel.Expert).CreateRhythmGame(1)[0];
            new AndroidRhythmAudioService().WriteAndSetSource(evt, bits);

            var expected = new WaveGenerator(bits);
            expected.Create(evt);
            byte[] file = File.ReadAllBytes(Path.Combine(AppData.Folder, "rhythm_match.wav"));
            using (var reader = new BinaryReader(new MemoryStream(file)))
            {
                Assert.Equal("RIFF", new string(reader.ReadChars(4)));
                // The RIFF size counts everything after its own first 8 bytes.
                Assert.Equal((uint)file.Length - 8, reader.ReadUInt32());
                Assert.Equal("WAVEfmt ", new string(reader.ReadChars(8)));
                // The fmt chunk is 16 bytes, then format 1 (PCM) and 1 channel; for 16 bits the
                // byte rate is 44100 × 16 / 8 = 88200 with block align 2, for 8 bits 44100 and 1.
                Assert.Equal(16u, reader.ReadUInt32());
                Assert.Equal(1, reader.ReadUInt16());
                Assert.Equal(1, reader.ReadUInt16());
                Assert.Equal(44100u, reader.ReadUInt32());
                Assert.Equal((uint)(44100 * bits / 8), reader.ReadUInt32());
                Assert.Equal(bits / 8, reader.ReadUInt16());
                Assert.Equal(bits, reader.ReadUInt16());
                Assert.Equal("data", new string(reader.ReadChars(4)));
                uint dataSize = reader.ReadUInt32();
                Assert.Equal(expected.data.dwChunkSize, dataSize);
                // The data size must equal the file less its 44-byte header, so nothing follows
                // the samples.
                Assert.Equal(file.Length - 44, (int)dataSize);
            }
        }

        [Fact]
        public void OtherBitDepthsAreRefused()
        {
            RhythmEvent evt = new RhythmGenerator(DifficultyLevel.Basic).CreateRhythmGame(1)[0];

            Assert.Throws<ArgumentException>(() => new AndroidRhythmAudioService().WriteAndSetSource(evt, 12));
        }
    }
}
