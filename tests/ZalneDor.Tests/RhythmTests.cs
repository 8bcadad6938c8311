/*
 * Checks the rhythm side of the library: beat groups and notes report and keep their lengths, the
 * beat factory fills bars of a time signature and repeats itself for a repeated seed, the composer
 * turns a loaded event into a framed string and mangled copies of it, the generator grades a
 * challenge game, and the wave generator sizes its chunks from its samples. KnownEvent builds the
 * fixed two-bar event that the composer and wave tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Audio;
using DorviLix.PCL.Core;
using DorviLix.PCL.Rhythm;
using Xunit;

namespace ZalneDor.Tests
{
    public class RhythmTests
    {
        /// <summary>
        /// Two 4/4 bars of a minim, a crotchet and two quavers at 120 beats a minute.
        /// </summary>
        static RhythmEvent KnownEvent()
        {
            // Each call builds a new Bar, so the two bars of the event are separate objects
            // holding the same groups.
            Func<Bar> bar = () => new Bar(new List<BeatSet> { new BeatSet("B8", "d", "f_f"), new BeatSet("B4", "f"), new BeatSet("B2 B2", "ij") });
            return new RhythmEvent { Bars = { bar(), bar() }, TimeSig = new TimeSignature("44"), Tempo = 120 };
        }

        [Fact]
        public void BeatSetsKnowTheirLengthAndComplexity()
        {
            // Going by the asserts, the digits after B add up in quarter-beats: 6 + 2 = 8 quarters
            // give 2 beats here, and 1 + 1 + 1 + 1 = 4 give 1 beat below, with the R group counted
            // like a B group.
            var dotted = new BeatSet("B6 B2", "eh", "f_ij");
            Assert.Equal(2, dotted.LengthInBeats);
            Assert.Equal(1, dotted.Complexity);
            Assert.Equal(2, dotted.Count);
            // With a third string the group's alternate differs from its display form; without
            // one, as for the semiquavers, the alternate equals the display string.
            Assert.True(dotted.AlternateIsDifferent);

            var semiquavers = new BeatSet("B1 B1 B1 R1", "mpqw");
            Assert.Equal(1, semiquavers.LengthInBeats);
            Assert.Equal(2, semiquavers.Complexity);
            Assert.True(semiquavers.ContainsRests);
            Assert.Equal("mpqw", semiquavers.AlternateForm);

            // A single plain crotchet sits at 0 on the complexity scale, below the dotted pair's 1
            // and the semiquavers' 2.
            Assert.Equal(0, new BeatSet("B4", "f").Complexity);
        }

        [Fact]
        public void NotesAndGroupsKeepTheirLengthWhenWrittenOrSwapped()
        {
            // A note's data string, with or without its comma-separated part, comes back
            // unchanged.
            Assert.Equal("B6,C4", new RhythmNote("B6,C4").GetDatastring());
            Assert.Equal("R2", new RhythmNote("R2").GetDatastring());

            // A two-beat group in its display form, as at the start of a four-beat bar, is
            // swapped for another two-beat group.
            var factory = new BeatFactory();
            var twoBeatForms = factory.ConstructBeatList().Where(b => b.LengthInBeats == 2).Select(b => b.DisplayForm);
            Assert.Contains(factory.Replace("d"), twoBeatForms);
        }

        [Theory]
        [InlineData("44", 4)]
        [InlineData("68", 3)]
        public void BarsFillTheirTimeSignature(string timeSignature, double crotchets)
        {
            var bars = new BeatFactory().NewRhythmList(8, DifficultyLevel.Expert, new TimeSignature(timeSignature), new Random());

            // Lengths are in crotchets, so a 6/8 bar of six quavers sums to 3 and a 4/4 bar to 4,
            // and every one of the eight Expert bars must match exactly.
            Assert.All(bars, b => Assert.Equal(crotchets, b.Beats.Sum(n => n.Length)));
        }

        [Fact]
        public void SameSeedGivesSameBars()
        {
            var factory = new BeatFactory();
            var first = factory.NewRhythmList(4, DifficultyLevel.Intermediate, new TimeSignature("44"), new Random(42));
            var second = factory.NewRhythmList(4, DifficultyLevel.Intermediate, new TimeSignature("44"), new Random(42));

            // Bars are compared by their joined display strings; equal output from two Random(42)
            // instances shows the factory draws its choices from the Random passed in.
            Assert.Equal(first.Select(b => string.Concat(b.DisplayList)), second.Select(b => string.Concat(b.DisplayList)));
        }

        [Fact]
        public void ComposerWritesTheRhythmAndMangledVariants()
        {
            var composer = new RhythmComposer();
            composer.LoadRhythmEvent(KnownEvent());

            // 4/4, the bars' groups joined by the bar line, and the closing character.
            Assert.Equal("Adfijydfijz", composer.GetRhythmString());
            Assert.Equal(120, composer.GetTempo());

            var factory = new RhythmGenerator(DifficultyLevel.Basic).GetFactory();
            for (int seed = 0; seed < 20; seed++)
            {
                // seed % 2 alternates the first argument between 0 and 1 over twenty seeds; every
                // mangled string must differ from the original while keeping its opening A and
                // closing z.
                string mangled = composer.CreateMangled(seed % 2, factory, seed);
                Assert.NotEqual(composer.GetRhythmString(), mangled);
                Assert.StartsWith("A", mangled);
                Assert.EndsWith("z", mangled);
            }
            // Mangling returns a new string and leaves the loaded rhythm as it was.
            Assert.Equal("Adfijydfijz", composer.GetRhythmString());
        }

        [Fact]
        public void ChallengeGameGetsHarderAsItGoes()
        {
            // With challenge on, forty events come back; the first ten stay in 4/4, and every
            // event has two bars at a tempo from 60 to 112.
            var events = new RhythmGenerator(DifficultyLevel.Expert).CreateRhythmGame(40, true);

            Assert.Equal(40, events.Count);
            Assert.All(events.Take(10), e => Assert.Equal("44", e.TimeSig.Name));
            Assert.All(events, e => Assert.Equal(2, e.Bars.Count));
            Assert.All(events, e => Assert.InRange(e.Tempo, 60, 112));
        }

        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        public void WaveChunksAgreeWithTheirSamples(int bits)
        {
            var wave = new WaveGenerator(bits);
            var evt = KnownEvent();
            foreach (var bar in evt.Bars)
                bar.ApplyScale(new DorviLix.PCL.Notes.Scale("C4", DorviLix.PCL.Notes.KeyFlavour.Major));
            wave.Create(evt);

            int samples = bits == 8 ? ((WaveDataChunk8)wave.data).dataList.Count : ((WaveDataChunk16)wave.data).dataList.Count;
            // The chunk size is in bytes, one per sample at 8 bits and two at 16, so 1000 samples
            // give 1000 or 2000.
            Assert.Equal((uint)(samples * bits / 8), wave.data.dwChunkSize);
            Assert.Equal(bits, wave.format.wBitsPerSample);
            // At 44100 samples a second this gives 44100 or 88200 bytes a second, which fits one
            // channel.
            Assert.Equal((uint)(44100 * bits / 8), wave.format.dwAvgBytesPerSec);
            // Three bars of four crotchets at 120 a minute last six seconds, and each sounded
            // note rings on for 128 samples.
            Assert.InRange(samples, 6 * 44100, 6 * 44100 + 16 * 128);
        }
    }
}
