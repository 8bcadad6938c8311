/*
 * Checks the note model: parsing data strings such as "C4S" (letter, octave, S for sharp, L for
 * flat), equality and ordering by pitch, semitone arithmetic with its respelling, and scales and
 * intervals built from notes. Expected values are written out by hand, so each assert is a worked
 * example.
 */
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Audio;
using DorviLix.PCL.Notes;
using DorviLix.PCL.NoteStructures;
using Xunit;

namespace ZalneDor.Tests
{
    public class NoteTests
    {
        [Fact]
        public void NotesParseAndCompareWithEnharmonics()
        {
            var cSharp = new Note("C4S");
            Assert.Equal('C', cSharp.BaseNote);
            Assert.Equal(4, cSharp.Octave);
            Assert.Equal(Accidental.Sharp, cSharp.ActiveAccidental);
            Assert.Equal(Accidental.Flat, new Note("bl").ActiveAccidental);

            // With the last argument true, C#4 and Db4 or B#3 and C4 are equal because they sound
            // alike, while C#4 and C4 are not; with false, C#4 matches C#5, so the octave is
            // ignored there.
            Assert.True(Note.AreEqual(cSharp, new Note("D4L"), true));
            Assert.True(Note.AreEqual(new Note("B3S"), new Note("C4"), true));
            Assert.False(Note.AreEqual(cSharp, new Note("C4"), true));
            Assert.True(Note.AreEqual(cSharp, new Note("C5S"), false));
            Assert.True(new Note("B3") < new Note("C4"));
            Assert.True(new Note("C4S") > new Note("C4"));
        }

        [Fact]
        public void SemitoneDifferenceIsSignedAndGivesPitch()
        {
            // The result is the second pitch minus the first: C4 to E4 is +4, A4 down to A3 is
            // -12, F#4 and Gb4 sound alike, 0.
            Assert.Equal(4, NoteUtility.SemitoneDifference(new Note("C4"), new Note("E4")));
            Assert.Equal(-12, NoteUtility.SemitoneDifference(new Note("A4"), new Note("A3")));
            Assert.Equal(0, NoteUtility.SemitoneDifference(new Note("F4S"), new Note("G4L")));
            Assert.Equal(4, NoteUtility.OLDSemitoneDifference(new Note("C4"), new Note("E4")));
            Assert.Equal(-9, NoteUtility.OLDSemitoneDifference(new Note("A4"), new Note("C4")));
            // C5 comes out near 523.25 Hz, compared to two decimal places.
            Assert.Equal(523.25, SignalGenerator.CalculateHertzFrequency(new Note("C5")), 2);
        }

        [Fact]
        public void SemitoneStepsFromSharpsAndFlatsThatChangeLetterKeepThePitch()
        {
            var bSharp = new Note("B4S");
            // B#4 sounds as C5, one up is C#5, which comes back spelled D5L.
            bSharp.ChangeNoteBySemitones(1);
            Assert.Equal("D5L", bSharp.GetDataString(false));

            var eSharp = new Note("E4S");
            // E#4 sounds as F4, one down is E4.
            eSharp.ChangeNoteBySemitones(-1);
            Assert.Equal("E4", eSharp.GetDataString(false));

            var cFlat = new Note("C4L");
            // Cb4 sounds as B3, one up is C4.
            cFlat.ChangeNoteBySemitones(1);
            Assert.Equal("C4", cFlat.GetDataString(false));
        }

        [Fact]
        public void SeparatelyMadeNotesAreEqualAndHashAlike()
        {
            Assert.True(new Note("C4S").Equals(new Note("C4S")));
            // A separate equal note is found in a HashSet only if GetHashCode agrees with Equals.
            Assert.True(new HashSet<Note> { new Note("C4S") }.Contains(new Note("C4S")));
            // Unlike AreEqual, Equals keeps enharmonics apart.
            Assert.False(new Note("C4S").Equals(new Note("D4L")));
        }

        [Fact]
        public void MajorScaleThatNeedsSharpsIsRespelled()
        {
            var scale = new Scale("F4S", KeyFlavour.Major);

            // F# major needs E# rather than F so each letter appears once, which the seven
            // distinct letters confirm.
            Assert.Equal("FS,GS,AS,B,CS,DS,ES,FS", scale.ToString(Accidental.Sharp));
            Assert.Equal(7, scale.Notes.Select(n => n.BaseNote).Distinct().Count());
            Assert.Equal("C,D,E,F,G,A,B,C", new Scale("C4", KeyFlavour.Major).ToString(Accidental.None));
        }

        [Fact]
        public void IntervalNamesAndSpellsItsSecondNote()
        {
            var fifth = new Interval(new Note("C4"), IntervalID.Perfect5th);

            Assert.Equal("Perfect 5th", fifth.Name);
            // A perfect fifth above C4 lands on G4.
            Assert.Equal("G4", fifth.SecondNote.GetDataString(false));
            Assert.Equal("Unison", Interval.GetFriendlyName(IntervalID.Unison));
        }
    }
}
