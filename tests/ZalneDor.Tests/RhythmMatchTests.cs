/*
 * Drives RhythmMatchBase directly, with the test class itself as its rhythm audio service, so each
 * rhythm the game writes hands its correct phrase to the test. The constructor subscribes to the
 * game's events and records view states, feedback, lives, phrases and an ordered log of calls;
 * xUnit builds a new instance for each test, so every test starts with empty records.
 */
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Games;
using DorviLix.PCL.Rhythm;
using Xunit;

namespace ZalneDor.Tests
{
    public class RhythmMatchTests : IRhythmAudioService
    {
        readonly RhythmMatchBase game;
        readonly List<string> log = new List<string>();
        readonly List<ViewStates> states = new List<ViewStates>();
        readonly List<List<RhythmInputPair>> feedback = new List<List<RhythmInputPair>>();
        List<string> phrases;
        string rightPhrase;
        int lives;

        public RhythmMatchTests()
        {
            game = new RhythmMatchBase(new SoundSwitch(), this);
            game.ViewStateChanged += states.Add;
            game.InputFeedbackTriggered += feedback.Add;
            game.LivesChanged += l => lives = l;
            game.PhraseTimeChanged += t => log.Add("time " + t);
            game.PhrasesChanged += p =>
            {
                log.Add("phrases");
                phrases = p;
            };
        }

        /// <summary>
        /// The rhythm audio service: notes the event it is asked to write and its right phrase.
        /// </summary>
        public void WriteAndSetSource(RhythmEvent rhEvent, int bits = 8)
        {
            var composer = new RhythmComposer();
            composer.LoadRhythmEvent(rhEvent);
            // The correct phrase is rebuilt from the written event with RhythmComposer, and the
            // tests then look for that text among the four phrases.
            rightPhrase = composer.GetRhythmString();
            log.Add("write");
        }

        public void Play() { }

        /// <summary>
        /// Logged so a test can see the game stop audio when it is disposed.
        /// </summary>
        public void Stop() { log.Add("stop"); }

        public void Dispose() { }

        [Fact]
        public void PracticeRoundOfTenRhythms()
        {
            game.StartGame(new RhythmMatchSettings { Difficulty = DifficultyLevel.Intermediate, Bars = 2 });
            // Practice reports -1 lives.
            Assert.Equal(-1, lives);

            for (int i = 0; i < 10; i++)
            {
                game.Continue();
                Assert.NotEqual(ViewStates.Postgame, states.Last());
                Assert.Equal(4, phrases.Distinct().Count());
                Assert.Contains(rightPhrase, phrases);
                // Seven right answers, then three wrong ones.
                game.InputPhrase(i < 7 ? rightPhrase : phrases.First(p => p != rightPhrase));
            }
            game.Continue();

            // Practice passes through Countdown, GameDefault and Postgame, with no other state
            // between.
            Assert.Equal(new[] { ViewStates.Countdown, ViewStates.GameDefault, ViewStates.Postgame }, states);
            // Seven hits at 100 each with no multiplier give 700; the progress list marks hits 1
            // and misses -1.
            Assert.Equal(700, game.GetFinalScore());
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1, -1, -1, -1 }, game.GetProgressNoteList());
            // Each of the ten rhythms writes its audio before announcing its phrases, with no stop
            // between.
            Assert.Equal(Enumerable.Repeat(new[] { "write", "phrases" }, 10).SelectMany(x => x), log);
            Assert.False(feedback.Last()[1].IsCorrect);
        }

        [Fact]
        public void ChallengeTimesEachPhraseAndEndsWhenLivesRunOut()
        {
            game.StartGame(new RhythmMatchSettings { IsChallengeMode = true, Lives = 2 });
            Assert.Equal(2, lives);

            game.Continue();
            // In challenge a phrase time of 15 is announced before the audio is written.
            Assert.Equal(new[] { "time 15", "write", "phrases" }, log);
            Assert.Equal(ViewStates.GameChallenge, states.Last());
            game.InputPhrase(phrases.First(p => p != rightPhrase));
            game.Continue();
            // The second rhythm times out: its feedback holds one pair, and after the earlier miss
            // it takes the last of the two lives.
            game.TimerExpired();
            Assert.Single(feedback.Last());
            Assert.Equal(0, lives);

            game.Continue();
            Assert.Equal(ViewStates.Postgame, states.Last());
            // With no hits the final score is 0.
            Assert.Equal(0, game.GetFinalScore());

            game.Dispose();
            Assert.Equal("stop", log.Last());
        }

        [Fact]
        public void PhrasesOutsideARhythmChangeNothing()
        {
            game.StartGame(new RhythmMatchSettings());
            // An answer before the first rhythm is dealt is ignored.
            game.InputPhrase("A");
            Assert.Empty(feedback);

            game.Continue();
            game.InputPhrase(rightPhrase);
            // A repeated answer to the same rhythm is ignored, so one hit scores 100.
            game.InputPhrase(rightPhrase);
            Assert.Single(feedback);
            Assert.Equal(100, game.GetFinalScore());
        }
    }
}
