/*
 * Runs a timed note-reading game page: a StaveShooterBase object holds the game rules and raises
 * events that this page turns into label text, sounds, button colours and sliding timer bars. The
 * note buttons pass through a StaveInputController, whose NoteProcessed event feeds each answer
 * back into the game. The constructor must set things up in order: XAML, controller and colours,
 * sound service, game, then the stored sound setting. Countdown, feedback and per-note timers all
 * check killGame, which ends them once the page is gone, and per-note timers also check timeToken,
 * which makes callbacks from earlier notes be ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviLix.PCL.Core;
using DorviLix.PCL.Games;
using DorviLix.PCL.Notes;
using DorviLix.PCL.Data;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ZalneDorForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GAMETEMPLATEXF : ContentPage
    {
        /// <summary>
        /// Plays a sound through the shared service. It handles the game's AudioTriggered event and
        /// is also called directly by the countdown.
        /// </summary>
        public void AudioTriggered(EnsembleSoundEffect soundToPlay)
        {
            soundEffects.PlaySound(soundToPlay);
        }

        /// <summary>
        /// One-character codes that PracticeProgressChanged joins into ui_progresstext, one per
        /// note entry.
        /// </summary>
        private const string CHAR_BLANK = "C";
        private const string CHAR_CORRECT = "B";
        private const string CHAR_INCORRECT = "A";

        /// <summary>
        /// Theme colour lookup, filled in the constructor before SetSound and the feedback code
        /// read it.
        /// </summary>
        private Dictionary<ThemeColour, Color> colours;

        /// <summary>
        /// Owns the note buttons keyed by letter; its IsActive flag is switched off during
        /// countdown and feedback so presses are ignored then.
        /// </summary>
        private StaveInputController controller;
        /// <summary>
        /// Only the iOS branch of InitialiseTransformSizes sets this, so on other platforms the
        /// sizes are worked out again for every note.
        /// </summary>
        private bool initialisedSizes;

        private bool isSoundEnabled;
        /// <summary>
        /// Set once in OnDisappearing and never cleared; every timer callback checks it first.
        /// </summary>
        private bool killGame;
        /// <summary>
        /// The per-note countdown for the current note; NoteTimeChanged replaces it each time.
        /// </summary>
        private ThreadTimer noteTimer;

        /// <summary>
        /// Supplies the mode flag (challenge or practice) and is passed to StartGame for each new
        /// round.
        /// </summary>
        private StaveShooterSettings settings;

        // objects and fields
        private ISoundEffectAudioService soundEffects;
        private bool soundEnabled;
        private int ssHighscore;

        private StaveShooterBase staveshooter;

        /// <summary>
        /// Generation counter: each per-note timer is given its current value, and
        /// NoteProcessedHandler bumps it after every answer.
        /// </summary>
        private int timeToken;

        /// <summary>
        /// The four translation fields are worked out in InitialiseTransformSizes and give the
        /// start and end X offsets of the two timer bars.
        /// </summary>
        private int translationDestinationLeft;

        private int translationDestinationRight;

        private int translationOriginLeft;

        private int translationOriginRight;

        private TimeSpan zeroTime = TimeSpan.FromSeconds(0.0);

        #region Constructors

        /// <summary>
        /// Loads only the XAML; controller, game, colours and sound service stay unset with this
        /// constructor.
        /// </summary>
        [Obsolete()]
        public GAMETEMPLATEXF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects a StaveShooterSettings object; the "as" cast gives null for any other type.
        /// </summary>
        public GAMETEMPLATEXF(Object ssettings) : base()
        {
            Title = "";

            InitializeComponent();

            // Runs before the controller and the game exist; the Pregame case only touches XAML
            // elements, so this is safe to call this early.
            ViewStateChanged(ViewStates.Pregame);

            // Key letters: "L" and "S" are the flat and sharp buttons, and StartFeedback looks up
            // the letter keys by Note.BaseNote.ToString().
            controller = new StaveInputController();
            controller.NoteProcessed += NoteProcessedHandler;
            controller.Inputs = new Dictionary<string, Button>
                                {
                                    { "L", ui_in_flat },
                                    { "A", ui_in_a },
                                    { "B", ui_in_b },
                                    { "C", ui_in_c },
                                    { "D", ui_in_d },
                                    { "E", ui_in_e },
                                    { "F", ui_in_f },
                                    { "G", ui_in_g },
                                    { "S", ui_in_sharp }
                                };

            colours = new Dictionary<ThemeColour, Color>
                      {
                          { ThemeColour.Background, Color.FromHex("#FF092C2D") },
                          { ThemeColour.Correct, Color.FromHex("#FF1EAC8F") },
                          { ThemeColour.Incorrect, Color.FromHex("#FFE06851") },
                          { ThemeColour.Highlight, Color.FromHex("#FF00CCCC") },
                          { ThemeColour.Button, Color.FromHex("#66008080") },
                      };

            // Gives every input button the default look; FeedbackTimerElapsed restores the same
            // Button colour after feedback.
            foreach (var a in controller.Inputs)
            {
                a.Value.BackgroundColor = colours[ThemeColour.Button];
                a.Value.TextColor = Color.FromHex("#FFFFFFFF");
            }

            anim_left.Scale = 1;
            anim_right.Scale = 1;
            ui_stave.Scale = 1;

            settings = ssettings as StaveShooterSettings;

            // The service is set up before InitialiseGame because the new StaveShooterBase is
            // handed this same instance.
            soundEffects = DependencyService.Get<ISoundEffectAudioService>();
            soundEffects.Initialise();

            // isSoundEnabled is still false here, so the game is first told sound is off; SetSound
            // below then applies the stored value.
            InitialiseGame(settings);

            // Falls back to off when nothing has been saved under the key yet.
            isSoundEnabled = AppSettings.GetValueOrDefault<Boolean>(KEYS.SOUND_KEY, false);
            SetSound(isSoundEnabled);
        }

        #endregion

        /// <summary>
        /// Expects at least one pair marked correct, since First() throws on an empty match. When
        /// no pair is wrong, the correct note is passed as the user's note, so StartFeedback shows
        /// a right answer. Example: pairs {C correct, E wrong} give correct C and mistaken E.
        /// </summary>
        public void InputFeedbackTriggered(List<StaveInputPair> inputStatePairs)
        {
            // Blocks input at once so no second press is taken while feedback is set up.
            controller.IsActive = false;

            var correctNote = inputStatePairs.Where(x => x.IsCorrect).First().Note;

            var mistakenInputStates = inputStatePairs.Where(x => !x.IsCorrect).ToList();

            var mistakenNote = mistakenInputStates.Count < 1 ? correctNote : mistakenInputStates.First().Note;

            StartFeedback(correctNote, mistakenNote);
        }

        public void LivesChanged(int currentLives)
        {
            ui_lives.Text = currentLives.ToString();
        }

        // events
        // mediated by the StaveShooterBase object
        // UI implements its own animation
        public void NoteTimeChanged(double newTimeInSeconds)
        {
            if (!initialisedSizes)
            {
                InitialiseTransformSizes();
            }

            int newTimeinMs = (int) (newTimeInSeconds*1000);

            // The old timer is stopped before it is replaced; a late callback from it would still
            // fail the timeToken check.
            noteTimer?.Stop();
            noteTimer = null;

            // The timer carries the current timeToken, which Timer_TimerElapsed compares against.
            noteTimer = new ThreadTimer(newTimeinMs, "", timeToken);
            noteTimer.TimerElapsed += Timer_TimerElapsed;

            // position the block before starting animation
            anim_left.AnchorX = 0;
            anim_right.AnchorY = 0;
            anim_left.TranslationX = translationOriginLeft;
            anim_right.TranslationX = translationOriginRight;

            // Y stays 0; only X slides from origin to destination over the note's time.
            anim_left.TranslateTo(translationDestinationLeft, 0, (uint) newTimeinMs);
            anim_right.TranslateTo(translationDestinationRight, 0, (uint) newTimeinMs);

            ui_animbar.FadeTo(1, 250);

            noteTimer.Start();
        }

        public void PracticeProgressChanged(List<int> progress)
        {
            // Every int is negative, positive or zero, so the output has one character per entry.
            // Example: [1, -1, 0] becomes "BAC".
            var progressChars = new List<string>(progress.Count);
            foreach (int num in progress)
            {
                if (num < 0)
                {
                    progressChars.Add(CHAR_INCORRECT);
                }
                else if (num > 0)
                {
                    progressChars.Add(CHAR_CORRECT);
                }
                else if (num == 0)
                {
                    progressChars.Add(CHAR_BLANK);
                }
            }
            ui_progresstext.Text = string.Join("", progressChars);
        }

        public void ScoreChanged(int currentScore)
        {
            ui_score.Text = currentScore.ToString();
        }

        public void StaveChanged(string staveString)
        {
            ui_stave.Text = staveString;
        }

        /// <summary>
        /// Shows and hides the overlay controls for each game phase. The Pregame case touches only
        /// XAML elements, which lets the constructor call it before the game exists.
        /// </summary>
        public void ViewStateChanged(ViewStates viewState)
        {

            switch (viewState)
            {
                case ViewStates.Pregame:

                    screencover.IsVisible = true;
                    startButton.IsVisible = true;
                    ui_countdowntext.IsVisible = false;
                    ui_postgame.IsVisible = false;
                    soundButton.IsVisible = true;

                    break;

                case ViewStates.Countdown:

                    screencover.IsVisible = true;
                    startButton.IsVisible = false;
                    ui_countdowntext.IsVisible = true;
                    ui_postgame.IsVisible = false;
                    soundButton.IsVisible = false;

                    // countdown code
                    int countdownTick = 3;
                    ui_countdowntext.Text = "3";
                    AudioTriggered(EnsembleSoundEffect.CountdownLow);
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        // Returning false from a Device.StartTimer callback stops it from
                        // repeating, so leaving the page ends the countdown.
                        if (killGame)
                        {
                            return false;
                        }

                        countdownTick--;

                        // Label and sound changes are posted to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (countdownTick == 0)
                            {
                                AudioTriggered(EnsembleSoundEffect.CountdownHigh);
                                ui_countdowntext.Text = "GO";
                            }
                            else if (countdownTick > 0)
                            {
                                AudioTriggered(EnsembleSoundEffect.CountdownLow);
                                ui_countdowntext.Text = countdownTick.ToString();
                            }
                        });

                        if (countdownTick == -1)
                        {
                            // reveal the stave here
                            ui_stave.Opacity = 0;
                            ui_stave.FadeTo(1, 250);

                            staveshooter.Continue();
                            controller.IsActive = true;
                            return false;
                        }

                        // True keeps the one-second timer running until the -1 tick.
                        return true;
                    });

                    break;

                // Both in-game states hide every overlay control in the same way; they differ only
                // in what InitialiseGame made visible.
                case ViewStates.GameDefault:

                    screencover.IsVisible = false;
                    startButton.IsVisible = false;
                    ui_countdowntext.IsVisible = false;
                    soundButton.IsVisible = false;
                    ui_postgame.IsVisible = false;

                    break;

                case ViewStates.GameChallenge:

                    screencover.IsVisible = false;
                    startButton.IsVisible = false;
                    ui_countdowntext.IsVisible = false;
                    soundButton.IsVisible = false;
                    ui_postgame.IsVisible = false;

                    break;

                // Shows the final score. In practice mode it also shows how many progress entries
                // were positive, with a message chosen by that count rather than by its share of
                // noteList.Count.
                case ViewStates.Postgame:

                    ui_finalscore.Text = $"FINAL SCORE: {staveshooter.GetFinalScore()}";

                    if (!settings.IsChallengeMode)
                    {
                        ui_scorefraction.IsVisible = true;
                        ui_scoremessage.IsVisible = true;

                        var noteList = staveshooter.GetProgressNoteList();
                        int didWell = noteList.Where(x => x > 0).Count();

                        ui_scorefraction.Text = $"You got {didWell} of {noteList.Count} correct.";
                        string message = "";
                        // Bands: under 10, 10 to 14, 15 to 19, and 20 or more. Example: 17 correct
                        // gives "Great job! You're close to getting 100%!".
                        if (didWell < 10)
                        {
                            message = "Keep practicing!";
                        }
                        else if (didWell < 15)
                        {
                            message = "Not bad, but you can do better!";
                        }
                        else if (didWell < 20)
                        {
                            message = "Great job! You're close to getting 100%!";
                        }
                        else
                        {
                            message = "Perfect score!";
                        }
                        ui_scoremessage.Text = message;
                    }
                    else
                    {
                        ui_scorefraction.IsVisible = false;
                        ui_scoremessage.IsVisible = false;
                    }

                    // Opacity starts at 0 before the panel is made visible, so the 250 ms fade
                    // below shows it gradually.
                    ui_postgame.Opacity = 0;
                    screencover.IsVisible = false;
                    startButton.IsVisible = false;
                    ui_countdowntext.IsVisible = false;
                    soundButton.IsVisible = false;
                    ui_postgame.IsVisible = true;

                    ui_postgame.FadeTo(1, 250);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Key-value store from Plugin.Settings that keeps the sound choice between app runs.
        /// </summary>
        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// Leaving the page ends the game for good: killGame stops pending countdown, feedback and
        /// note timers, and the page takes itself off the navigation stack.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            killGame = true;

            soundEffects.Kill();

            // Unhooked so later button presses no longer reach the game.
            controller.NoteProcessed -= NoteProcessedHandler;

            Navigation.RemovePage(this);

        }

        /// <summary>
        /// One-shot callback after feedback: it always returns false, so the Device timer does not
        /// repeat. It clears the button colours on the main thread, then resumes the game and
        /// input.
        /// </summary>
        private bool FeedbackTimerElapsed()
        {
            if (killGame)
            {
                return false;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var btn in controller.Inputs.Values)
                {
                    btn.BackgroundColor = colours[ThemeColour.Button];
                }
            });

            staveshooter.Continue();

            controller.IsActive = true;

            return false;
        }

        /// <summary>
        /// Builds a fresh game for this page and subscribes the page to all of its events. Replay
        /// and Start reuse this same object.
        /// </summary>
        private void InitialiseGame(StaveShooterSettings ssettings)
        {
            settings = ssettings;

            staveshooter = new StaveShooterBase(soundEffects);
            staveshooter.AudioTriggered += AudioTriggered;
            staveshooter.InputFeedbackTriggered += InputFeedbackTriggered;
            staveshooter.LivesChanged += LivesChanged;
            staveshooter.NoteTimeChanged += NoteTimeChanged;
            staveshooter.ScoreChanged += ScoreChanged;
            staveshooter.StaveChanged += StaveChanged;
            staveshooter.ViewStateChanged += ViewStateChanged;
            staveshooter.PracticeProgressChanged += PracticeProgressChanged;

            // Challenge mode shows the timer bar and lives; practice mode shows the progress
            // string instead.
            if (settings.IsChallengeMode)
            {
                ui_animbar.IsVisible = true;
                ui_progresstext.IsVisible = false;
                ui_livesbox.IsVisible = true;
            }
            else
            {
                ui_animbar.IsVisible = false;
                ui_progresstext.IsVisible = true;
                ui_livesbox.IsVisible = false;
            }

            // Starts the token count again for the new game object.
            timeToken = 0;

            staveshooter.SetSound(isSoundEnabled);

        }

        /// <summary>
        /// Default: the bars start 40 units in from each half of the page width and end at plus or
        /// minus 20. Example: Width 400 gives origins -160 and 160. On iOS the values come from
        /// anim_left.Width instead. Example: a width of 300 gives origins -110 and 110 and
        /// destinations 150 and -150.
        /// </summary>
        private void InitialiseTransformSizes()
        {
            translationOriginLeft = (int) (-Width/2 + 40);
            translationOriginRight = (int) (Width/2 - 40);
            translationDestinationLeft = 20;
            translationDestinationRight = -20;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // return the scale values to 1
                anim_left.Scale = 1;
                anim_right.Scale = 1;

                translationOriginLeft = (int)(40 - (anim_left.Width / 2));
                translationOriginRight = (int)((anim_left.Width / 2) - 40);
                translationDestinationLeft = (int)((anim_left.Width / 2) + 0);
                translationDestinationRight = (int)(-(anim_left.Width / 2) - 0);
                initialisedSizes = true;
            }

        }

        private void Input_Clicked(object sender, EventArgs e)
        {
            // Upper-cases the button's CommandParameter to match the controller's key letters.
            var key = ((sender as Button).CommandParameter).ToString().ToUpper();

            controller.ProcessInput(key);
        }

        /// <summary>
        /// Handles each answer passed on by the controller.
        /// </summary>
        private void NoteProcessedHandler(string str)
        {
            // In challenge mode the note's timer is stopped so it cannot run out after an answer
            // is given.
            if (settings.IsChallengeMode)
            {
                noteTimer.Stop();
            }

            staveshooter.InputNote(str);

            // invalidate all timertokens
            timeToken++;
        }

        /// <summary>
        /// Popping the page fires OnDisappearing, which does the game cleanup.
        /// </summary>
        private void Quit_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Starts a new round on the existing game with the same settings.
        /// </summary>
        private void Replay_Clicked(object sender, EventArgs e)
        {
            staveshooter.StartGame(settings);
        }

        /// <summary>
        /// Persists the choice under KEYS.SOUND_KEY and records the state in the button's
        /// CommandParameter as "y" or "n", which SoundToggle_Clicked reads back to flip it.
        /// </summary>
        private void SetSound(bool isOn)
        {
            if (isOn)
            {
                soundButton.Text = "Sound is ON";
                soundButton.BackgroundColor = colours[ThemeColour.Highlight];
                AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, true);

                staveshooter?.SetSound(true);

                isSoundEnabled = true;

                soundButton.CommandParameter = "y";
            }
            else
            {
                soundButton.Text = "Sound is OFF";
                soundButton.BackgroundColor = colours[ThemeColour.Button];
                AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, false);

                staveshooter?.SetSound(false);

                isSoundEnabled = false;

                soundButton.CommandParameter = "n";
            }
        }

        /// <summary>
        /// Reads the state back from the button; any value other than "y" (case ignored) counts as
        /// off, so the press turns sound on.
        /// </summary>
        private void SoundToggle_Clicked(object sender, EventArgs e)
        {
            bool val = ((soundButton.CommandParameter).ToString()).ToLower() == "y";

            if (val)
            {
                SetSound(false);
            }
            else
            {
                SetSound(true);
            }
        }

        /// <summary>
        /// Lights the answer keys and then waits before resuming. A right answer shows green for
        /// 0.5 s. A wrong one shows 1.5 s: the user's keys go red first, then the correct keys go
        /// green, so any key shared by both ends green. Example: correct F sharp, user F gives F
        /// red then green, with S green.
        /// </summary>
        private void StartFeedback(Note currentNote, Note userInputNote)
        {
            if (killGame)
            {
                return;
            }

            // Stops the bars where they are, because the note is already answered or timed out.
            anim_left.CancelAnimations();
            anim_right.CancelAnimations();

            ui_animbar.FadeTo(0);

            controller.IsActive = false;

            // feedback
            TimeSpan feedbackDuration;
            // A null user note always takes the wrong-answer path, which then lights only the
            // correct keys.
            if ((userInputNote != null) && Note.AreEqual(currentNote, userInputNote, false, true))
            {
                feedbackDuration = TimeSpan.FromSeconds(0.5);
                // throw correct feedback
                controller.Inputs[
                    currentNote.BaseNote.ToString()].BackgroundColor = colours
                    [ThemeColour.Correct];

                if (currentNote.ActiveAccidental == Accidental.Flat)
                {
                    controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Correct
                        ];
                }
                else if (currentNote.ActiveAccidental == Accidental.Sharp)
                {
                    controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Correct
                        ];
                }
            }
            else
            {
                // throw wrong feedback
                feedbackDuration = TimeSpan.FromSeconds(1.5);

                if (userInputNote != null)
                {
                    controller.Inputs[
                    userInputNote.BaseNote
                    .ToString()].BackgroundColor = colours[ThemeColour.Incorrect];

                    if (userInputNote.ActiveAccidental == Accidental.Flat)
                    {
                        controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Incorrect
                            ];
                    }
                    else if (userInputNote.ActiveAccidental == Accidental.Sharp)
                    {
                        controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Incorrect
                            ];
                    }
                }
                

                // throw correct feedback
                controller.Inputs[
                    currentNote.BaseNote.ToString()].BackgroundColor = colours
                    [ThemeColour.Correct];
                if (currentNote.ActiveAccidental == Accidental.Flat)
                {
                    controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Correct
                        ];
                }
                else if (currentNote.ActiveAccidental == Accidental.Sharp)
                {
                    controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Correct
                        ];
                }
            }

            // FeedbackTimerElapsed resets the colours and resumes the game after this delay.
            Device.StartTimer(feedbackDuration, FeedbackTimerElapsed);
        }

        private void StartGame_Click(object sender, EventArgs eArgs)
        {
            staveshooter.StartGame(settings);
        }

        /// <summary>
        /// Timer callbacks carry the token that was current when the timer was made;
        /// NoteProcessedHandler bumps timeToken on every answer, so a callback from a note already
        /// answered sees a stale token and is dropped instead of costing a life for the next note.
        /// After the page has gone, no callback expires its game.
        /// </summary>
        private void Timer_TimerElapsed(string s, int i)
        {
            if (killGame || i != timeToken)
            {
                return;
            }

            // Only a live, current-note timer gets here, so the game is told once that this note
            // ran out of time.
            noteTimer.Stop();
            staveshooter.TimerExpired();
        }
    }
}
