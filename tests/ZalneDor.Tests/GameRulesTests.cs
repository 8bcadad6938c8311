/*
 * Tests the shared game logic without any UI: scoring, duration steps, resource lookup and a
 * Perfect Pitch round. SoundSwitch takes the place of the sound service, so the engines run
 * silently while the tests catch the sounds they raise as events.
 */
using System.Collections.Generic;
using System.Globalization;
using DorviLix;
using DorviLix.PCL.AppResources;
using DorviLix.PCL.ContentLoading;
using DorviLix.PCL.Core;
using DorviLix.PCL.Games;
using Xunit;

namespace ZalneDor.Tests
{
    /// <summary>
    /// A sound service that only keeps whether sound is on; the engines raise their sounds as
    /// events.
    /// </summary>
    class SoundSwitch : ISoundEffectAudioService
    {
        /// <summary>
        /// Read back after the game's SetSound to show the call reached the service.
        /// </summary>
        public bool Enabled;

        public void SetSound(bool isEnabled) { Enabled = isEnabled; }

        public void Initialise() { }

        public void PlaySound(EnsembleSoundEffect soundEffect) { }

        public void Kill() { }
    }

    public class GameRulesTests
    {
        [Fact]
        public void ChallengeScoresMultiplyUpToFourAndResetOnAMiss()
        {
            var challenge = new ScoreManager();
            foreach (int points in new[] { 100, 100, 100, 100, 100, 0, 100 })
                challenge.AddPoints(points, true);
            // In challenge each hit is multiplied by the streak, capped at 4: 100, 200, 300, 400,
            // 400; the miss scores 0 and resets it, so the last hit counts 100, total 1500.
            Assert.Equal(100 + 200 + 300 + 400 + 400 + 100, challenge.Score);

            var practice = new ScoreManager();
            foreach (int points in new[] { 100, 100, 0, 100 })
                practice.AddPoints(points, false);
            // Without the challenge flag there is no multiplier: 100 + 100 + 0 + 100 = 300.
            Assert.Equal(300, practice.Score);
        }

        [Fact]
        public void DurationsShrinkToHalfAndStayThere()
        {
            var durations = new DurationFactory(4) { InitialDuration = 8 };

            var given = new List<double>();
            for (int i = 0; i < 7; i++)
                given.Add(durations.NextDuration());

            // Each call gives the current duration and then shortens it by 1, from 8 down to 4,
            // half of 8, after which 4 repeats.
            Assert.Equal(new double[] { 8, 7, 6, 5, 4, 4, 4 }, given);
        }

        [Fact]
        public void ResourceStringsAreFound()
        {
            // A fixed culture makes the lookup use the default resources whatever the machine's
            // language.
            AppResources.Culture = CultureInfo.InvariantCulture;
            Assert.Equal("ZalneDor", AppResources.APPNAME);
            Assert.Equal("Stave Shooter", AppResources.MENU_STAVESHOOTER_TITLE);
            Assert.False(string.IsNullOrEmpty(AppResources.MENU_RHYTHMMATCH_HTPDIFF3));
        }

        [Fact]
        public void PerfectPitchTimesOutAfterStarting()
        {
            var sounds = new SoundSwitch();
            var game = new PerfectPitchBase(sounds);
            var feedback = new List<List<InputPair>>();
            var played = new List<EnsembleSoundEffect>();
            game.InputFeedbackTriggered += pairs => feedback.Add(pairs);
            game.AudioTriggered += played.Add;
            game.SetSound(true);

            game.StartGame("");
            // An expired timer counts as one miss: one feedback list holding one pair, and the
            // Incorrect sound because sound is on; Continue then adds no further feedback.
            game.TimerExpired();
            game.Continue();

            Assert.Single(feedback);
            Assert.Single(feedback[0]);
            Assert.Equal(new[] { EnsembleSoundEffect.Incorrect }, played);
            Assert.True(sounds.Enabled);
            // A round holds 20 progress notes.
            Assert.Equal(20, game.GetProgressNoteList().Count);
        }

        [Fact]
        public void HelloGreets()
        {
            Assert.Equal("Hello!", new Hello().GimmeAHello());
            Assert.Equal("angry hello.", new Hello().GimmeAHello(true));
            // No argument, true and false each give a different greeting.
            Assert.Equal("Hello.", new Hello().GimmeAHello(false));
        }
    }
}
