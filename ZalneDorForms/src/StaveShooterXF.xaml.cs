/*
 * Hosts a StaveShooterBase game on a Xamarin.Forms page and acts as its IStaveShooter view. The
 * page subscribes its own methods to the game's events and turns them into label text, button
 * colours, animations and sounds. Player taps go through a StaveInputController, whose
 * NoteProcessed event passes the note to the game and advances timeToken. In challenge mode each
 * note gets a ThreadTimer and sliding bars; a timer expires the note only while its token is still
 * current. After answer feedback, a one-shot timer restores the button colours and calls Continue,
 * and killGame stops these callbacks once the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Games;
using DorviLix.PCL.Notes;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ZalneDorForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaveShooterXF : ContentPage, IStaveShooter
    {
        /// <summary>
        /// Each practice progress value becomes one character in ui_progresstext: this one is used
        /// for zero, CHAR_CORRECT for positive values and CHAR_INCORRECT for negative ones.
        /// </summary>
        private const string CHAR_BLANK = "C";

        private const string CHAR_CORRECT = "B";

        private const string CHAR_INCORRECT = "A";

        /// <summary>
        /// Fixed palette built in the constructor; the feedback code and SetSound look up keys in
        /// it, so every key they use must be added there.
        /// </summary>
        private Dictionary<ThemeColour, Color> colours;

        /// <summary>
        /// Owns the note buttons in Inputs, keyed "A" to "G" plus "L" for flat and "S" for sharp;
        /// its IsActive flag gates whether taps are processed.
        /// </summary>
        private StaveInputController controller;

        /// <summary>
        /// Set true only in the iOS branch of InitialiseTransformSizes, so on other platforms the
        /// bar positions are recomputed from the page Width on every NoteTimeChanged.
        /// </summary>
        private bool initialisedSizes;

        private bool isSoundEnabled;

        private bool killGame;

        /// <summary>
        /// The running note timer, replaced on each NoteTimeChanged and stopped when an answer
        /// arrives in challenge mode.
        /// </summary>
        private ThreadTimer noteTimer;

        private StaveShooterSettings settings;

        private ISoundEffectAudioService soundEffects;

        private bool soundEnabled;

        private int ssHighscore;

        private StaveShooterBase staveshooter;

        /// <summary>
        /// Counts answers since InitialiseGame; each ThreadTimer is created with the value current
        /// at that moment, and Timer_TimerElapsed compares it to detect stale timers.
        /// </summary>
        private int timeToken;

        private int translationDestinationLeft;

        private int translationDestinationRight;

        private int translationOriginLeft;

        private int translationOriginRight;

        private TimeSpan zeroTime = TimeSpan.FromSeconds(0);

        /// <summary>
        /// Builds only the XAML tree; controller, settings, game and audio fields all stay unset.
        /// </summary>
        [Obsolete]
        public StaveShooterXF()
        {
            InitializeComponent();
        }

        public StaveShooterXF(object ssettings)
        {
            Title = "STAVE SHOOTER";

            InitializeComponent();
            
            //Show a pre-game screen asking the player to press START.
            this.ViewStateChanged(ViewStates.Pregame);

            // The controller must exist before the Inputs loop below and before InitialiseGame,
            // which both use it.
            controller = new StaveInputController();
            controller.NoteProcessed += this.NoteProcessedHandler;
            controller.Inputs = new Dictionary<string, Button>() {{"L", ui_in_flat},{"A", ui_in_a},{"B", ui_in_b},{"C", ui_in_c},{"D", ui_in_d},{"E", ui_in_e},
                {"F", ui_in_f}, {"G", ui_in_g}, {"S", ui_in_sharp}};
            colours = new Dictionary<ThemeColour, Color>()
            {
                { ThemeColour.Background, Color.FromHex("#FF092C2D")},
                { ThemeColour.Correct, Color.FromHex("#FF1EAC8F") },
                { ThemeColour.Incorrect, Color.FromHex("#FFE06851")},
                { ThemeColour.Highlight, Color.FromHex("#FF00CCCC") },
                { ThemeColour.Button, Color.FromHex("#66008080") },
            };
            foreach (var input in controller.Inputs)
            {
                input.Value.BackgroundColor = colours[ThemeColour.Button];
                input.Value.TextColor = Color.FromHex("#FFFFFFFF");
            }

            anim_left.Scale = 1.0;
            anim_right.Scale = 1.0;
            ui_stave.Scale = 1.0;

            // ssettings must be a StaveShooterSettings; any other object leaves settings null, and
            // InitialiseGame's IsChallengeMode read then throws a NullReferenceException.
            settings = ssettings as StaveShooterSettings;

            //Initialise the audio service
            soundEffects = DependencyService.Get<ISoundEffectAudioService>();
            // soundEffects has to be assigned before InitialiseGame, because the game is
            // constructed with it.
            soundEffects.Initialise();

            // At this point isSoundEnabled still holds its default false, so the game starts with
            // sound off; SetSound below then applies the stored preference to both the button and
            // the game.
            InitialiseGame(settings);

            //Read the settings for whether sound is enabled or not
            isSoundEnabled = AppSettings.GetValueOrDefault(KEYS.SOUND_KEY, false);
            SetSound(isSoundEnabled);
        }

        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Called directly by the countdown and also subscribed to the game's AudioTriggered event.
        /// </summary>
        public void AudioTriggered(EnsembleSoundEffect soundToPlay)
        {
            soundEffects.PlaySound(soundToPlay);
        }

        /// <summary>
        /// The game wants to give the user feedback about their last correct or incorrect
        /// input choices. This method initiates that feedback.
        /// </summary>
        public void InputFeedbackTriggered(List<StaveInputPair> inputStatePairs)
        {
            //Coming from the game itself, so disable user input collection
            controller.IsActive = false;
            //Get the current note
            var currentNote = inputStatePairs.Where(x => x.IsCorrect).First().Note;
            
            //Note: We assume only one input isn't correct
            //Other inputs can be correct-but-too-slow.
            var nonCorrectNotes = inputStatePairs.Where(x => !x.IsCorrect).ToList();
            // InputFeedbackTriggered requires at least one correct pair, since First() throws
            // InvalidOperationException on none. When no pair is incorrect, wrongNote equals
            // currentNote, so StartFeedback shows the success colours.
            Note wrongNote;
            if (nonCorrectNotes.Count < 1)
            {
                wrongNote = currentNote;
            }
            else
            {
                wrongNote = nonCorrectNotes.First().Note;
            }
            StartFeedback(currentNote, wrongNote);
        }

        public void LivesChanged(int currentLives)
        {
            this.ui_lives.Text = currentLives.ToString();
        }

        /// <summary>
        /// Called by the game for each timed note. For example 2.5 seconds gives 2500 ms, used both
        /// as the timer period and as the slide duration of the two bars.
        /// </summary>
        public void NoteTimeChanged(double newTimeInSeconds)
        {
            if (!initialisedSizes)
            {
                InitialiseTransformSizes();
            }
            var newTimeMs = (int)(newTimeInSeconds * 1000);

            // The previous timer is stopped and dropped first, so at most one ThreadTimer started
            // here is running at a time.
            noteTimer?.Stop();
            noteTimer = null;

            // Receives the current timeToken; an answer increments the token, which makes this
            // timer stale.
            noteTimer = new ThreadTimer(newTimeMs, "", this.timeToken);
            noteTimer.TimerElapsed += Timer_TimerElapsed;

            anim_left.AnchorX = 0;

            anim_right.AnchorY = 0;

            // With a page Width of 400 on non-iOS, the left bar starts at -160 and the right at
            // 160, and they slide to 20 and -20.
            anim_left.TranslationX = translationOriginLeft;

            anim_right.TranslationX = translationOriginRight;

            anim_left.TranslateTo(translationDestinationLeft, 0, (uint)newTimeMs);

            anim_right.TranslateTo(translationDestinationRight, 0, (uint)newTimeMs);


            // Brings the bar back after StartFeedback faded it out for the previous note.
            this.ui_animbar.FadeTo(1, 250);

            noteTimer.Start();
        }

        public void PracticeProgressChanged(List<int> progress)
        {
            // Every int falls into exactly one branch below, so the text has one character per
            // entry. For example [1, -1, 0, 0] becomes "BACC".
            var listOfString = new List<string>(progress.Count);
            foreach (var pVal in progress)
            {
                if (pVal < 0)
                {
                    listOfString.Add(CHAR_INCORRECT);
                }
                else if (pVal > 0)
                {
                    listOfString.Add(CHAR_CORRECT);
                }
                else if (pVal == 0)
                {
                    listOfString.Add(CHAR_BLANK);
                }
            }

            this.ui_progresstext.Text = String.Join("", listOfString);
        }

        public void ScoreChanged(int currentScore)
        {
            this.ui_score.Text = currentScore.ToString();
        }

        public void StaveChanged(String staveString)
        {
            this.ui_stave.Text = staveString;
        }

        /// <summary>
        /// The game has suggested a change to the visibility of a label/icon for the player,
        /// for example that it has finished of that it is waiting for the user to resume the
        /// game.
        /// </summary>
        /// <param name="viewState">Which change to make to the user-visible labels.</param>
        public void ViewStateChanged(ViewStates viewState)
        {

            // Both game states below hide every overlay; the difference between challenge and
            // practice display is set once in InitialiseGame.
            switch (viewState)
            {
                case ViewStates.Pregame:
                    this.screencover.IsVisible = true;
                    this.startButton.IsVisible = true;
                    this.ui_countdowntext.IsVisible = false;
                    this.ui_postgame.IsVisible = false;
                    this.soundButton.IsVisible = true;
                    break;
                case ViewStates.Countdown:
                    this.screencover.IsVisible = true;
                    this.startButton.IsVisible = false;
                    this.ui_countdowntext.IsVisible = true;
                    this.ui_postgame.IsVisible = false;
                    this.soundButton.IsVisible = false;

                    // Do the animated countdown...
                    var countdownTick = 3;

                    //Show "3"
                    this.ui_countdowntext.Text = countdownTick.ToString();
                    this.AudioTriggered(EnsembleSoundEffect.CountdownLow);

                    // Fires once a second. "3" is already shown, then "2", "1" and "GO" follow,
                    // and the fourth tick (countdownTick -1) starts play. The player therefore
                    // sees "GO" for one second before input opens.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        // Stops the countdown if the page has gone, so Continue is never called
                        // for a dismissed page.
                        if (killGame)
                        {
                            return false;
                        }
                        countdownTick--;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (countdownTick == 0)
                            {
                                this.AudioTriggered(EnsembleSoundEffect.CountdownHigh);
                                ui_countdowntext.Text = "GO";
                            }
                            else if (countdownTick > 0)
                            {
                                this.AudioTriggered(EnsembleSoundEffect.CountdownLow);
                                ui_countdowntext.Text = countdownTick.ToString();
                            }
                        });
                        // The stave fades in and the game continues before input is enabled, so no
                        // tap is processed before a note is drawn.
                        if (countdownTick == -1)
                        {
                            this.ui_stave.Opacity = 0;
                            this.ui_stave.FadeTo(1, 250);
                            //We've drawn a note and provided the 'go' to begin
                            this.staveshooter.Continue();
                            controller.IsActive = true;
                            // Stop the Device.StartTimer call.
                            return false;
                        }
                        // Tell Device.StartTimer to repeat the call.
                        return true;
                    });

                    break;
                case ViewStates.GameDefault:
                    this.screencover.IsVisible = false;
                    this.startButton.IsVisible = false;
                    this.ui_countdowntext.IsVisible = false;
                    this.soundButton.IsVisible = false;
                    this.ui_postgame.IsVisible = false;
                    break;
                case ViewStates.GameChallenge:
                    this.screencover.IsVisible = false;
                    this.startButton.IsVisible = false;
                    this.ui_countdowntext.IsVisible = false;
                    this.soundButton.IsVisible = false;
                    this.ui_postgame.IsVisible = false;
                    break;
                case ViewStates.Postgame:
                    this.ui_finalscore.Text = string.Format("FINAL SCORE: {0}", this.staveshooter.GetFinalScore());

                    //For practice mode, show an informative message
                    if (!this.settings.IsChallengeMode)
                    {
                        this.ui_scorefraction.IsVisible = true;
                        this.ui_scoremessage.IsVisible = true;

                        var progressList = this.staveshooter.GetProgressNoteList();
                        // Only positive progress entries count as correct. The message tiers
                        // depend on that count alone, not on the list length: 12 correct gives
                        // "Not bad", and 20 or more always gives "Perfect score!".
                        var scoreNumerator = progressList.Where(x => x > 0).Count();
                        this.ui_scorefraction.Text = string.Format("You got {0} of {1} correct.", scoreNumerator, progressList.Count);
                        var progressMessage = "";
                        if (scoreNumerator < 10)
                        {
                            progressMessage = "Keep practicing!";
                        }
                        else if (scoreNumerator < 15)
                        {
                            progressMessage = "Not bad, but you can do better!";
                        }
                        else if (scoreNumerator < 20)
                        {
                            progressMessage = "Great job! You're close to getting 100%!";
                        }
                        else
                        {
                            progressMessage = "Perfect score!";
                        }
                        this.ui_scoremessage.Text = progressMessage;
                    }
                    //For all other settings, hide a progress message
                    else
                    {
                        this.ui_scorefraction.IsVisible = false;
                        this.ui_scoremessage.IsVisible = false;
                    }

                    //Show post-game UI
                    this.ui_postgame.Opacity = 0;
                    this.screencover.IsVisible = false;
                    this.startButton.IsVisible = false;
                    this.ui_countdowntext.IsVisible = false;
                    this.soundButton.IsVisible = false;
                    this.ui_postgame.IsVisible = true;
                    this.ui_postgame.FadeTo(1, 250);

                    break;
                default:
                    break;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This flag stops the countdown, feedback and note timers, and StartFeedback, from
            // acting after the page has gone.
            killGame = true;
            
            soundEffects.Kill();
            // Unsubscribing keeps the controller from calling back into this page; RemovePage
            // takes the page off the navigation stack, so it cannot be navigated back to.
            this.controller.NoteProcessed -= this.NoteProcessedHandler;
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Used as a Device.StartTimer callback that always returns false, so it runs once per
        /// feedback. Button colours reset on the main thread, and the game continues before input
        /// is re-enabled.
        /// </summary>
        private bool FeedbackTimerElapsed()
        {
            if (killGame)
            {
                return false;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var input in controller.Inputs.Values)
                {
                    input.BackgroundColor = colours[ThemeColour.Button];
                }
            });

            this.staveshooter.Continue();
            controller.IsActive = true;

            return false;
        }

        /// <summary>
        /// Every game event is routed to this page's own IStaveShooter methods. The visibility
        /// choices below are the only place where challenge mode (timer bar and lives) and practice
        /// mode (progress text) differ on screen.
        /// </summary>
        private void InitialiseGame(StaveShooterSettings ssettings)
        {
            this.settings = ssettings;
            staveshooter = new StaveShooterBase(this.soundEffects);
            staveshooter.AudioTriggered += this.AudioTriggered;
            staveshooter.InputFeedbackTriggered += this.InputFeedbackTriggered;
            staveshooter.LivesChanged += this.LivesChanged;
            staveshooter.NoteTimeChanged += this.NoteTimeChanged;
            staveshooter.ScoreChanged += this.ScoreChanged;
            staveshooter.StaveChanged += this.StaveChanged;
            staveshooter.ViewStateChanged += this.ViewStateChanged;
            staveshooter.PracticeProgressChanged += this.PracticeProgressChanged;

            if (settings.IsChallengeMode)
            {
                this.ui_animbar.IsVisible = true;
                this.ui_progresstext.IsVisible = false;
                this.ui_livesbox.IsVisible = true;
            }
            else
            {
                this.ui_animbar.IsVisible = false;
                this.ui_progresstext.IsVisible = true;
                this.ui_livesbox.IsVisible = false;
            }

            // The token starts at zero for the new game; NoteProcessedHandler increments it from
            // here.
            timeToken = 0;

            staveshooter.SetSound(isSoundEnabled);
        }

        private void InitialiseTransformSizes()
        {
            // Off iOS, the bars start 40 units in from each page edge and finish 20 units either
            // side of the centre.
            translationOriginLeft = (int)(-Width / 2 + 40);
            translationOriginRight = (int)(Width / 2 - 40);
            translationDestinationLeft = 20;
            translationDestinationRight = -20;

            //Android/WP are working fine in PermanentResize mode as of Xamarin.Forms 2.2.
            //However iOS still won't play ball. It's probably more natural to let this suffer
            //because of the decreased central view space available in a smaller portrait mode.
            if (Device.RuntimePlatform == Device.iOS)
            {
                anim_left.Scale = 1.0;
                anim_right.Scale = 1.0;

                // On iOS the positions come from anim_left's width, applied mirrored to both bars.
                // For example, a width of 300 gives origins -110 and 110 and destinations 150 and
                // -150.
                translationOriginLeft = (int)(40 - (anim_left.Width / 2.0));
                translationOriginRight = (int)((anim_left.Width / 2.0) - 40);
                translationDestinationLeft = (int)((anim_left.Width / 2.0) + 0);
                translationDestinationRight = (int)((-anim_left.Width / 2.0) - 0);

                initialisedSizes = true;
            }
        }

        private void Input_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter is upper-cased to match the Inputs keys, so "l"
            // becomes "L". Each button wired to this handler needs a CommandParameter.
            var submittedNote = (sender as Button).CommandParameter.ToString().ToUpper();
            controller.ProcessInput(submittedNote);
        }

        private void NoteProcessedHandler(String str)
        {
            // In challenge mode the note timer is stopped before the game sees the answer, so it
            // cannot also expire the same note.
            if (settings.IsChallengeMode)
            {
                noteTimer.Stop();
            }
            this.staveshooter.InputNote(str);
            // The increment marks every timer created before it as stale for Timer_TimerElapsed.
            timeToken++;
        }

        private void Quit_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Restarts with the same game instance and settings; the page's event subscriptions stay
        /// in place.
        /// </summary>
        private void Replay_Clicked(object sender, EventArgs e)
        {
            this.staveshooter.StartGame(settings);
        }

        /// <summary>
        /// Persists the choice under KEYS.SOUND_KEY, updates the game when it exists, and stores
        /// "y" or "n" on the button for SoundToggle_Clicked to read.
        /// </summary>
        private void SetSound(bool isOn)
        {
            if (isOn)
            {
                this.soundButton.Text = "Sound is ON";

                this.soundButton.BackgroundColor = colours[ThemeColour.Highlight];

                AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, true);

                this.staveshooter?.SetSound(true);
                this.isSoundEnabled = true;
                this.soundButton.CommandParameter = "y";
            }
            else
            {
                this.soundButton.Text = "Sound is OFF";
                this.soundButton.BackgroundColor = colours[ThemeColour.Button];

                AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, false);
                this.staveshooter?.SetSound(false);
                this.isSoundEnabled = false;
                this.soundButton.CommandParameter = "n";
            }
        }

        private void SoundToggle_Clicked(object sender, EventArgs e)
        {
            // Any CommandParameter other than "y" is treated as off, so a tap turns sound on.
            var cp = this.soundButton.CommandParameter.ToString().ToLower();

            if (cp == "y")
            {
                this.SetSound(false);
            }
            //Else it's "n"
            else
            {
                this.SetSound(true);
            }
        }

        /// <summary>
        /// Stops the bars where they are, fades the timer bar out and disables input, then colours
        /// the buttons and schedules FeedbackTimerElapsed. A correct answer waits 0.5 s and a wrong
        /// one 1.5 s.
        /// </summary>
        private void StartFeedback(Note currentNote, Note userInputNote)
        {
            if (killGame)
            {
                return;
            }

            anim_left.CancelAnimations();
            anim_right.CancelAnimations();

            this.ui_animbar.FadeTo(0, 250);

            controller.IsActive = false;

            TimeSpan waitTimeSpan;

            //Check for the user having gotten the note right
            if (userInputNote != null && Note.AreEqual(currentNote, userInputNote, false, true))
            {
                //Give them time to see the colour change in the stave shooter
                waitTimeSpan = TimeSpan.FromSeconds(0.5);
                // BaseNote.ToString() has to give one of the controller's letter keys, or the
                // indexer throws KeyNotFoundException.
                this.controller.Inputs[currentNote.BaseNote.ToString()].BackgroundColor = colours[ThemeColour.Correct];
                //We have to cover the accidentals as well
                if (currentNote.ActiveAccidental == Accidental.Flat)
                {
                    this.controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Correct];
                }
                else if (currentNote.ActiveAccidental == Accidental.Sharp)
                {
                    this.controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Correct];
                }
            }
            //They got it wrong
            else
            {
                //Give them slightly longer to see both the right answer and their own
                waitTimeSpan = TimeSpan.FromSeconds(1.5);

                // A null userInputNote takes this branch and only the correct note is coloured.
                if (userInputNote != null)
                {
                    this.controller.Inputs[userInputNote.BaseNote.ToString()].BackgroundColor = colours[ThemeColour.Incorrect];
                    if (userInputNote.ActiveAccidental == Accidental.Flat)
                    {
                        this.controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Incorrect];
                    }
                    else if (userInputNote.ActiveAccidental == Accidental.Sharp)
                    {
                        this.controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Incorrect];
                    }
                }

                // The correct note is coloured after the wrong one, so it wins on shared buttons.
                // With the answer B natural and the input B flat, B ends Correct and L stays
                // Incorrect.
                this.controller.Inputs[currentNote.BaseNote.ToString()].BackgroundColor = colours[ThemeColour.Correct];
                //We have to cover the accidentals as well
                if (currentNote.ActiveAccidental == Accidental.Flat)
                {
                    this.controller.Inputs["L"].BackgroundColor = colours[ThemeColour.Correct];
                }
                else if (currentNote.ActiveAccidental == Accidental.Sharp)
                {
                    this.controller.Inputs["S"].BackgroundColor = colours[ThemeColour.Correct];
                }
            }

            Device.StartTimer(waitTimeSpan, this.FeedbackTimerElapsed);
        }

        private void StartGame_Click(object sender, EventArgs eArgs)
        {
            this.staveshooter.StartGame(settings);
        }

        /// <summary>
        /// A timer started for an earlier note holds an older token, because NoteProcessedHandler
        /// increments timeToken after each answer. Such a timer is ignored here, so only the
        /// current note's timer can expire it. After the page has gone, no timer expires its game.
        /// </summary>
        private void Timer_TimerElapsed(String s, int i)
        {
            if (killGame || i != this.timeToken)
            {
                return;
            }
            // The token matched, so this is the current note's timer; it is stopped before the
            // game is told that the note ran out.
            noteTimer.Stop();
            staveshooter.TimerExpired();
        }
    }
}
