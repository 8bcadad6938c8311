/*
 * Checks the stave generator and the stave composer. AllEvents drains a Stave by calling
 * NextStaveEvent until it returns null, and the tests then read the key, clef and note changes out
 * of that list: accidentals and clef positions for a basic stave, clef swaps between two clefs,
 * the graded challenge stave, the root notes of flat keys, and the strings the composer writes for
 * a clef, key and note.
 */
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Notes;
using Xunit;

namespace ZalneDor.Tests
{
    public class StaveTests
    {
        static List<StaveEvent> AllEvents(Stave stave)
        {
            var events = new List<StaveEvent>();
            // NextStaveEvent returns null after the last event, which ends the loop.
            for (var evt = stave.NextStaveEvent(); evt != null; evt = stave.NextStaveEvent())
                events.Add(evt);
            return events;
        }

        static StaveShooterSettings Settings(DifficultyLevel level, params Clefs[] clefs)
        {
            // Clefs is replaced by a new list holding just the given clefs.
            return new StaveShooterSettings { Difficulty = level, Clefs = clefs.ToList() };
        }

        [Fact]
        public void BasicSingleClefStaveIsInCMajorWithoutAccidentals()
        {
            var events = AllEvents(new Stave(Settings(DifficultyLevel.Basic, Clefs.Bass), 20, true));

            // A key change comes first, then the clef, then the twenty notes.
            Assert.Equal(StaveEventType.Key, events[0].Type);
            Assert.Equal("C Major", ((KeyChange)events[0]).NewKey.GetName());
            Assert.Equal(Clefs.Bass, ((ClefChange)events[1]).NewClef.ClefName);
            var notes = events.OfType<NoteChange>().Select(n => n.NewNote).ToList();
            Assert.Equal(20, notes.Count);
            Assert.All(notes, n => Assert.Equal(Accidental.None, n.ActiveAccidental));
            // Every note must lie at a valid position on the bass clef.
            Assert.All(notes, n => Assert.True(Clef.GetClef(Clefs.Bass).IsPositionOfNoteValid(n)));
        }

        [Fact]
        public void SeveralClefsChangeEveryFiveNotes()
        {
            var events = AllEvents(new Stave(Settings(DifficultyLevel.Intermediate, Clefs.Treble, Clefs.Alto), 20, true));

            var clefs = events.OfType<ClefChange>().Select(c => c.NewClef.ClefName).ToList();
            // Twenty notes with a clef change every five give four changes, alternating between
            // the two clefs.
            Assert.Equal(4, clefs.Count);
            Assert.NotEqual(clefs[0], clefs[1]);
            Assert.Equal(clefs[0], clefs[2]);
        }

        [Fact]
        public void ChallengeStaveIsGradedAndGetsKeyChanges()
        {
            var settings = Settings(DifficultyLevel.Basic, Clefs.Treble);
            var events = AllEvents(new Stave(settings, 100, false));

            // Building a stave with false as its last argument rewrites the settings passed in,
            // leaving Difficulty at Expert.
            Assert.Equal(DifficultyLevel.Expert, settings.Difficulty);
            Assert.Equal(100, events.OfType<NoteChange>().Count());
            // The Basic block opens in C major with no accidental.
            var basic = events.TakeWhile(e => !(e is KeyChange) || e == events[0]).OfType<NoteChange>().Take(10);
            Assert.All(basic, n => Assert.Equal(Accidental.None, n.NewNote.ActiveAccidental));
            // Basic and Intermediate each open with C major; Expert adds key changes of its own.
            Assert.True(events.OfType<KeyChange>().Count() > 3);
            // Past the first ten notes, some accidental must appear.
            Assert.Contains(events.OfType<NoteChange>().Skip(10), n => n.NewNote.ActiveAccidental != Accidental.None);

            // With 25 notes only three are left for Expert; they still open with a key.
            var shortEvents = AllEvents(new Stave(Settings(DifficultyLevel.Basic, Clefs.Treble), 25, false));
            Assert.Equal(25, shortEvents.OfType<NoteChange>().Count());
            Assert.Equal(3, shortEvents.OfType<KeyChange>().Count());
        }

        [Fact]
        public void FlatKeysAreRootedOnTheirFlatNote()
        {
            var roots = new Dictionary<int, string> { { -1, "F" }, { -2, "BL" }, { -3, "EL" }, { -4, "AL" }, { -5, "DL" }, { -6, "GL" } };
            // Five Expert staves of 60 notes are drawn so that a key with a negative KeyPosition
            // is likely to turn up.
            var flatKeys = Enumerable.Range(0, 5)
                .SelectMany(i => AllEvents(new Stave(Settings(DifficultyLevel.Expert, Clefs.Treble), 60, true)))
                .OfType<KeyChange>().Select(k => k.NewKey).Where(k => k.KeyPosition < 0).ToList();

            Assert.NotEmpty(flatKeys);
            // Each such key must have the root listed for its position in roots.
            Assert.All(flatKeys, k => Assert.Equal(roots[k.KeyPosition], k.KeyNote));
        }

        [Fact]
        public void ComposerFramesClefKeyAndNote()
        {
            var composer = new StaveComposer();
            composer.LoadStaveEvent(new KeyChange(new KeySignature(new Note("C3"), KeyFlavour.Major, false)));
            composer.LoadStaveEvent(new ClefChange { NewClef = Clef.GetClef(Clefs.Treble) });
            composer.LoadStaveEvent(new NoteChange { NewNote = new Note("C4") });

            // Opening control character, treble clef, six blank key places, a space, no
            // accidental, the note at position 0, closing characters.
            Assert.Equal("fh" + new string(' ', 6) + "  Aae", composer.GetStaveString());
            // The short form leaves out the opening and closing characters and, with no sharps or
            // flats in the key, the key places.
            Assert.Equal("h A", composer.GetStaveString(true));

            composer.LoadStaveEvent(new NoteChange { NewNote = new Note("F4S") });
            // F sharp is not in C major, so an accidental is shown before the note.
            Assert.Equal("hÐD", composer.GetStaveString(true));

            composer.LoadStaveEvent(new KeyChange(new KeySignature(new Note("D3"), KeyFlavour.Major, 2)));
            // Two sharps padded to six key places, then no accidental: F sharp is in the key.
            Assert.Equal("h×Ô" + new string(' ', 5) + "D", composer.GetStaveString(true));
        }
    }
}
