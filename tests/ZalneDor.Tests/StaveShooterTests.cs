/*
 * Drives the stave shooter game by calls alone and records everything it reports: view states,
 * sounds, answer feedback, note timers, stave strings, score and lives are collected by handlers
 * wired up in the constructor. A game runs as StartGame, then Continue to show each note, an
 * answer by InputNote or TimerExpired, and a last Continue that reaches Postgame. The tests cover
 * a practice round, a challenge that ends when lives run out, answers given outside a note, and a
 * replay after a finished game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Games;
using DorviLix.PCL.Notes;
using Xunit;

namespace ZalneDor.Tests
{
    public class StaveShooterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with a fresh game and
        /// empty lists.
        /// </summary>
        readonly StaveShooterBase game = new StaveShooterBase(new SoundSwitch());
        readonly List<ViewStates> states = new List<ViewStates>();
        readonly List<EnsembleSoundEffect> sounds = new List<EnsembleSoundEffect>();
        readonly List<List<StaveInputPair>> feedback = new List<List<StaveInputPair>>();
        readonly List<double> noteTimes = new List<double>();
        string stave;
        int score;
        int lives;

        public StaveShooterTests()
        {
            game.ViewStateChanged += states.Add;
            game.AudioTriggered += sounds.Add;
            game.InputFeedbackTriggered += feedback.Add;
            game.NoteTimeChanged += noteTimes.Add;
            game.StaveChanged += s => stave = s;
            game.ScoreChanged += s => score = s;
            game.LivesChanged += l => lives = l;
            // Sound is switched on for every test; ChallengeEndsWhenLivesRunOut checks the exact
            // sounds recorded.
            game.SetSound(true);
        }

        /// <summary>
        /// The letter of the note on a treble stave string, read from the note glyph before the
        /// closing characters.
        /// </summary>
        internal static string TrebleLetter(string staveString)
        {
            // The glyph is the third character from the end, and its offset from 'A' is the
            // position index; for a string ending "Aae", as StaveComposer writes for position 0,
            // the index is 0.
            int position = staveString[staveString.Length - 3] - 'A';
            return Clef.GetClef(Clefs.Treble).GetNoteAtPositionIndex(position).BaseNote.ToString();
        }

        string NoteOnStave()
        {
            return TrebleLetter(stave);
        }

        internal static string OtherLetter(string letter)
        {
            // Any letter but C maps to C and C maps to D, so the result always differs from the
            // input and makes a wrong answer.
            return letter == "C" ? "D" : "C";
        }

        [Fact]
        public void PracticeRoundOfTwentyNotes()
        {
            game.StartGame(new StaveShooterSettings { Clefs = { Clefs.Treble }, Difficulty = DifficultyLevel.Basic });
            Assert.Equal(new[] { ViewStates.Countdown }, states);
            // Practice has no lives, which the game reports as -1.
            Assert.Equal(-1, lives);

            for (int i = 0; i < 20; i++)
            {
                game.Continue();
                Assert.NotEqual(ViewStates.Postgame, states.Last());
                string right = NoteOnStave();
                // Even notes get the right letter and odd ones a wrong one, ten of each.
                game.InputNote(i % 2 == 0 ? right : OtherLetter(right));
                // The first feedback entry is the note on the stave whether the answer was right
                // or wrong.
                Assert.Equal(right, feedback.Last()[0].Note.BaseNote.ToString());
            }
            // The Continue after the twentieth answer ends the round.
            game.Continue();

            Assert.Equal(new[] { ViewStates.Countdown, ViewStates.GameDefault, ViewStates.Postgame }, states);
            // Ten right answers at 100 each give 1000; the ten wrong ones take nothing off.
            Assert.Equal(1000, game.GetFinalScore());
            Assert.Equal(1000, score);
            Assert.Equal(Enumerable.Range(0, 20).Select(i => i % 2 == 0 ? 1 : -1), game.GetProgressNoteList());
            // A wrong answer yields two entries: the right note, then the note picked, marked
            // incorrect.
            Assert.Equal(2, feedback[1].Count);
            Assert.False(feedback[1][1].IsCorrect);
            Assert.Equal(EnsembleSoundEffect.GameOver, sounds.Last());
            // Practice sets no note timer.
            Assert.Empty(noteTimes);
        }

        [Fact]
        public void ChallengeEndsWhenLivesRunOut()
        {
            game.StartGame(new StaveShooterSettings { Clefs = { Clefs.Treble }, IsChallengeMode = true, Lives = 3 });
            Assert.Equal(3, lives);

            game.Continue();
            Assert.Equal(ViewStates.GameChallenge, states.Last());
            // The first challenge note gets 6 on its timer.
            Assert.Equal(6, noteTimes.Last());
            game.InputNote(NoteOnStave());
            Assert.Equal(100, score);

            game.Continue();
            game.InputNote(OtherLetter(NoteOnStave()));
            Assert.Equal(2, lives);

            game.Continue();
            // Later notes get less than 6 on the timer.
            Assert.True(noteTimes.Last() < 6);
            game.TimerExpired();
            Assert.Equal(1, lives);
            // A timeout costs a life like a wrong answer but leaves one feedback entry, since no
            // note was picked.
            Assert.Single(feedback.Last());

            game.Continue();
            game.TimerExpired();
            Assert.Equal(0, lives);
            // With lives at 0, this Continue goes to Postgame.
            game.Continue();

            Assert.Equal(ViewStates.Postgame, states.Last());
            // Both timeouts sound Incorrect, like the wrong answer.
            Assert.Equal(new[] { EnsembleSoundEffect.Correct, EnsembleSoundEffect.Incorrect, EnsembleSoundEffect.Incorrect, EnsembleSoundEffect.Incorrect, EnsembleSoundEffect.GameOver }, sounds);
            Assert.Equal(100, game.GetFinalScore());
        }

        [Fact]
        public void AnswersOutsideANoteChangeNothing()
        {
            game.StartGame(new StaveShooterSettings { Clefs = { Clefs.Alto } });
            game.InputNote("C");
            // Before the first Continue there is no note to answer, so nothing is reported.
            Assert.Empty(feedback);

            game.Continue();
            game.InputNote("C");
            game.InputNote("D");
            // Only the first answer to a note counts; the second is ignored.
            Assert.Single(feedback);
            Assert.Single(game.GetProgressNoteList(), p => p != 0);

            // An empty note name throws rather than being ignored.
            Assert.Throws<ArgumentException>(() => game.InputNote(""));
        }

        [Fact]
        public void ReplayStartsClean()
        {
            var settings = new StaveShooterSettings { Clefs = { Clefs.Treble }, IsChallengeMode = true, Lives = 1 };
            game.StartGame(settings);
            game.Continue();
            game.TimerExpired();
            game.Continue();
            Assert.Equal(ViewStates.Postgame, states.Last());

            // Starting again with the same settings resets lives, score and the note timer.
            game.StartGame(settings);
            Assert.Equal(ViewStates.Countdown, states.Last());
            Assert.Equal(1, lives);
            Assert.Equal(0, score);
            game.Continue();
            Assert.Equal(6, noteTimes.Last());
        }
    }
}
