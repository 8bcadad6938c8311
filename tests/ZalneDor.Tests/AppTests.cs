/*
 * Drives the whole app end to end: each test starts a RunningApp, taps controls by name, waits for
 * text on the printed screen and asserts on its lines, which read "Kind name: text [colour]" with
 * " (disabled)" on disabled controls, and on the ♪ lines the device writes for each sound. A
 * second RunningApp built with keepSettings shows what a first one saved. A few checks reach past
 * the screen into Xamarin.Forms' current page, and the timing checks sleep long enough for the
 * app's own timers to fire.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace ZalneDor.Tests
{
    /// <summary>
    /// The app's jobs, through MainActivity started on the stand-in device and typed taps.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Colours as they appear in a line's brackets: Right marks the correct answer, Wrong a
        /// tapped wrong one and Toggled a chosen clef or difficulty; unchosen and disabled buttons
        /// show teal #008080 at alpha 66 instead of FF.
        /// </summary>
        const string Right = "#FF1EAC8F";
        const string Wrong = "#FFE06851";
        const string Toggled = "#FF00CCCC";

        /// <summary>
        /// The letter of the note on the treble stave label, once a note is shown.
        /// </summary>
        static string NoteOnTrebleStave(RunningApp app)
        {
            // A label text longer than three characters is taken as a drawn note; the letter is
            // read from the same screen snapshot that passed the check.
            string screen = app.WaitUntil(s => RunningApp.Line(s, "Label ui_stave: ").Length > 3, 10, "a note on the stave");
            return StaveShooterTests.TrebleLetter(RunningApp.Line(screen, "Label ui_stave: "));
        }

        /// <summary>
        /// Waits for the answer's colours to go, which comes with the next question.
        /// </summary>
        static void WaitForNextQuestion(RunningApp app)
        {
            // Either colour anywhere on the screen keeps it waiting, so it returns only once no
            // button is still marked.
            app.WaitUntil(s => !s.Contains(Right) && !s.Contains(Wrong), 5, "the colours to go");
        }

        static string WaitForPhrases(RunningApp app)
        {
            // The phrases have arrived once the first answer button has any text; the returned
            // screen is the one that showed them.
            return app.WaitUntil(s => RunningApp.ButtonText(s, "ui_rhythm1").Length > 0, 10, "the phrases");
        }

        static void StartStaveRound(RunningApp app, string playButton)
        {
            // Treble is chosen because the play buttons stay disabled with no clef, and because
            // the note is later read as a treble letter.
            app.Tap("ssButton", "ui_clefTreble", playButton);
            app.WaitFor("== STAVE SHOOTER ==");
            app.Tap("START");
        }

        [Fact]
        public void StartShowsTheMenu()
        {
            using (var app = new RunningApp())
            {
                string screen = app.Screen;

                Assert.StartsWith("== ZalneDor ==", screen);
                Assert.Contains("Label: Stave Shooter", screen);
                Assert.Contains("Label: Rhythm Match", screen);
                Assert.Contains("Label selectprompt: Select a game", screen);
                // Practice and Challenge appear only once a game is chosen.
                Assert.DoesNotContain("ui_practiceButton", screen);
            }
        }

        [Fact]
        public void StaveShooterNeedsAClefToPlay()
        {
            using (var app = new RunningApp())
            {
                app.Tap("ssButton");
                string screen = app.Screen;
                Assert.Contains("Label descriptionTxb: Read the notes on the stave", screen);
                Assert.Contains("Button ui_clefTenor: Tenor", screen);
                Assert.Contains("Button ui_diff1: Basic [" + Toggled + "]", screen);
                Assert.Contains("Button ui_practiceButton: Practice [#66008080] (disabled)", screen);
                // A tap on a disabled button is refused by the phone and reported as this text
                // instead of reaching the app.
                Assert.Equal("ui_challengeButton is disabled: no tap", app.Phone.Tap("ui_challengeButton"));

                app.Tap("ui_clefTreble");
                // Carriage returns are dropped so the check holds with Windows line endings; the
                // newline straight after the colour proves no "(disabled)" follows.
                Assert.Contains("Button ui_challengeButton: Challenge [#FF008080]" + "\n", app.Screen.Replace("\r", ""));

                // A second tap removes the only clef, so Challenge is disabled again.
                app.Tap("ui_clefTreble");
                Assert.Contains("Challenge [#66008080] (disabled)", app.Screen);
            }
        }

        [Fact]
        public void RhythmMatchPlaysWithoutClefs()
        {
            using (var app = new RunningApp())
            {
                app.Tap("ssButton", "rmButton");
                string screen = app.Screen;

                Assert.Contains("Label descriptionTxb: Listen to a rhythm", screen);
                Assert.DoesNotContain("ui_clefTreble", screen);
                Assert.Contains("Button ui_practiceButton: Practice [#FF008080]\n", screen.Replace("\r", ""));
                Assert.Contains("Button ui_challengeButton: Challenge [#FF008080]\n", screen.Replace("\r", ""));
                // Both play buttons are enabled without a clef, in the teal that the theme's Theme
                // colour gives.
                Assert.Equal("#FF008080", ZalneDorForms.ThemeUtility.GetColour(ZalneDorForms.ThemeColour.Theme).ToHex());
            }
        }

        [Fact]
        public void ChosenClefsAndDifficultyComeBack()
        {
            using (var app = new RunningApp())
            {
                // Two clefs and Expert are chosen and Practice leaves the selection page; the next
                // run reads what was kept.
                app.Tap("ssButton", "ui_clefBass", "ui_clefAlto", "ui_diff3", "ui_practiceButton");
                app.WaitFor("== STAVE SHOOTER ==");
            }
            // The restarted app must show the first run's choices toggled, with Treble and Basic
            // back to the faded colour.
            using (var app = new RunningApp(keepSettings: true))
            {
                app.Tap("ssButton");
                string screen = app.Screen;

                Assert.Contains("Button ui_clefTreble: Treble [#66008080]", screen);
                Assert.Contains("Button ui_clefBass: Bass [" + Toggled + "]", screen);
                Assert.Contains("Button ui_clefAlto: Alto [" + Toggled + "]", screen);
                Assert.Contains("Button ui_diff1: Basic [#66008080]", screen);
                Assert.Contains("Button ui_diff3: Expert [" + Toggled + "]", screen);
            }
        }

        [Fact]
        public void HowToPlayShowsTheChosenGame()
        {
            using (var app = new RunningApp())
            {
                // Rhythm Match is chosen first; choosing Stave Shooter afterwards must switch the
                // panel's text.
                app.Tap("rmButton", "howToPlayButton");
                string screen = app.Screen;
                Assert.Contains("Label htpText2: Tap the one of the four written rhythms", screen);
                Assert.Contains("Label htpLvlText3: Expert: adds semiquavers", screen);
                Assert.Contains("Button ui_closebutton: Close", screen);

                // Close fades the panel out before it hides it.
                app.Tap("ui_closebutton");
                app.WaitUntil(s => !s.Contains("htpText"), 2, "the panel to close");

                app.Tap("ssButton", "howToPlayButton");
                Assert.Contains("Label htpText1: A note appears on the stave", app.Screen);
            }
        }

        [Fact]
        public void StavePracticeCountsDownAndMarksAnAnswer()
        {
            using (var app = new RunningApp())
            {
                StartStaveRound(app, "ui_practiceButton");
                string screen = app.Screen;
                // Right after START the countdown reads 3 and the progress row has one C for each
                // of the round's 20 notes.
                Assert.Contains("Label ui_countdowntext: 3", screen);
                Assert.Contains("Label ui_progresstext: " + new string('C', 20), screen);
                Assert.Contains("Label ui_countdowntext: GO", app.WaitFor("GO"));

                // A wrong letter is tapped on purpose so both the right and the wrong button get
                // coloured.
                string right = NoteOnTrebleStave(app);
                string wrong = StaveShooterTests.OtherLetter(right);
                app.Tap(wrong);
                screen = app.Screen;

                Assert.Contains("Button ui_in_" + right.ToLower() + ": " + right + " [" + Right + "]", screen);
                Assert.Contains("Button ui_in_" + wrong.ToLower() + ": " + wrong + " [" + Wrong + "]", screen);
                // The first progress mark turns from C to A for a miss; a hit gives B, as "AB"
                // shows below.
                Assert.Contains("Label ui_progresstext: A" + new string('C', 19), screen);
                Assert.DoesNotContain("ui_lives", screen);

                // After the feedback the next note comes, and a right answer scores.
                WaitForNextQuestion(app);
                app.Tap(NoteOnTrebleStave(app));
                // One right answer in practice is worth 100.
                Assert.Contains("Label ui_score: 100", app.Screen);
                Assert.Contains("Label ui_progresstext: AB", app.Screen);
            }
        }

        [Fact]
        public void StaveChallengeLosesLivesUntilGameOver()
        {
            using (var app = new RunningApp())
            {
                StartStaveRound(app, "ui_challengeButton");
                Assert.Contains("Label ui_lives: 3", app.Screen);
                Assert.DoesNotContain("ui_progresstext", app.Screen);

                // Each miss costs one of three lives, 3 down to 0; the next question is awaited
                // only while lives remain, because after the last one the game ends instead.
                for (int lives = 2; lives >= 0; lives--)
                {
                    app.Tap(StaveShooterTests.OtherLetter(NoteOnTrebleStave(app)));
                    Assert.Contains("Label ui_lives: " + lives, app.Screen);
                    if (lives > 0)
                        WaitForNextQuestion(app);
                }

                // The end screen may come a moment after the last miss; with only misses the score
                // is 0.
                string screen = app.WaitFor("FINAL SCORE", 5);
                Assert.Contains("Label ui_finalscore: FINAL SCORE: 0", screen);
                Assert.DoesNotContain("You got", screen);
            }
        }

        [Fact]
        public void RhythmPracticePlaysItsRhythmAndTakesAPhrase()
        {
            using (var app = new RunningApp())
            {
                app.Tap("rmButton", "ui_practiceButton");
                app.WaitFor("== RHYTHM MATCH ==");
                app.Tap("START");
                string screen = WaitForPhrases(app);

                // The ♪ line shows the generated rhythm file was played.
                Assert.Contains("\u266a playing rhythm_match.wav", app.Output);
                Assert.Contains("Button ui_audiocontrol: PLAYING", screen);
                // The answer buttons get the app's effect, which trims their native padding.
                var page = ((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
                // Exactly one effect is attached, a NoPaddingEffect, and its native control ends
                // with a left padding of 16.
                var effect = Assert.IsType<NoPaddingEffect>(Assert.Single(((Xamarin.Forms.Button)page.FindByName("ui_rhythm4")).Effects));
                Assert.Equal(16, effect.Control.PaddingLeft);
                // The four answer buttons must hold four different phrases.
                Assert.Equal(4, Enumerable.Range(1, 4).Select(i => RunningApp.ButtonText(screen, "ui_rhythm" + i)).Distinct().Count());

                app.Tap("ui_rhythm1");
                screen = app.Screen;
                Assert.Contains("[" + Right + "]", screen);
                // Where the right phrase sits is random, so the test reads whether ui_rhythm1
                // turned Right and expects B or A first, then nine C's for the rest of the ten
                // rhythms.
                bool right = RunningApp.Line(screen, "Button ui_rhythm1: ").EndsWith("[" + Right + "]");
                Assert.Contains("Label ui_progresstext: " + (right ? "B" : "A") + " C C C C C C C C C", screen);
            }
        }

        [Fact]
        public void RhythmChallengeHasLives()
        {
            using (var app = new RunningApp())
            {
                app.Tap("rmButton", "ui_challengeButton");
                app.WaitFor("== RHYTHM MATCH ==");
                app.Tap("START");
                WaitForPhrases(app);
                Assert.Contains("Label ui_lives: 3", app.Screen);

                app.Tap("ui_rhythm2");
                string screen = app.Screen;
                // Again random: a hit keeps 3 lives and scores 100, a miss leaves 2 lives and 0
                // points.
                bool right = RunningApp.Line(screen, "Button ui_rhythm2: ").EndsWith("[" + Right + "]");
                Assert.Contains(right ? "Label ui_lives: 3" : "Label ui_lives: 2", screen);
                Assert.Contains(right ? "Label ui_score: 100" : "Label ui_score: 0", screen);
            }
        }

        [Fact]
        public void SoundSettingIsRememberedAndPlaysTheCountdown()
        {
            using (var app = new RunningApp())
            {
                app.Tap("ssButton", "ui_clefTreble", "ui_practiceButton");
                app.WaitFor("== STAVE SHOOTER ==");
                // A fresh settings file starts with sound off.
                Assert.Contains("Button soundButton: Sound is OFF", app.Screen);
                app.Tap("soundButton");
                Assert.Contains("Button soundButton: Sound is ON", app.Screen);
            }
            using (var app = new RunningApp(keepSettings: true))
            {
                app.Tap("rmButton", "ui_practiceButton");
                app.WaitFor("== RHYTHM MATCH ==");
                // The ON choice outlives the restart and carries over to the other game.
                Assert.Contains("Button soundButton: Sound is ON", app.Screen);

                app.Tap("START");
                // With sound on, the low tick plays at START and the high tick at GO.
                Assert.Contains("\u266a playing ens_low_countdown.wav", app.Output);
                app.WaitFor("GO");
                Assert.Contains("\u266a playing ens_high_countdown.wav", app.Output);
            }
        }

        [Fact]
        public void LeavingAGameEndsIt()
        {
            using (var app = new RunningApp())
            {
                app.Tap("ssButton", "ui_clefTreble", "ui_practiceButton");
                app.WaitFor("== STAVE SHOOTER ==");
                app.Tap("soundButton", "START");
                // Back must return to the menu and leave a single page on the navigation stack.
                app.Phone.Back();

                string screen = app.Screen;
                Assert.StartsWith("== ZalneDor ==", screen);
                Assert.DoesNotContain("screenblocker", screen);
                Assert.Single(Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack);

                // The countdown stops with the page: no further tick plays.
                int played = app.Output.Split('\u266a').Length;
                Thread.Sleep(1500);
                Assert.Equal(played, app.Output.Split('\u266a').Length);

                // A game left during its first note does not time out in the next one.
                app.Tap("ui_challengeButton");
                app.WaitFor("== STAVE SHOOTER ==");
                app.Tap("START");
                NoteOnTrebleStave(app);
                app.Phone.Back();
                var left = Stopwatch.StartNew();
                app.Tap("ui_challengeButton");
                app.WaitFor("== STAVE SHOOTER ==");
                app.Tap("START");
                string note = NoteOnTrebleStave(app);
                // The left game's note timer has run out by now.
                Thread.Sleep(Math.Max(0, 7000 - (int)left.ElapsedMilliseconds));
                // Sound is still on from the earlier tap, so a stray timeout from the left game
                // would show as an incorrect sound and a lost life.
                Assert.DoesNotContain("ens_incorrect.wav", app.Output);
                app.Tap(note);
                Assert.Contains("Label ui_lives: 3", app.Screen);
                // Crash must stay null: no exception escaped app code during either game.
                Assert.Null(app.Phone.Crash);
            }
        }
    }
}
