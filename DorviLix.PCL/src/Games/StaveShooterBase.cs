using DorviLix.PCL.ContentLoading;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Notes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Games
{
    /// <summary>
    /// The Stave Shooter engine: shows notes on a stave and marks the player's answers. Raises
    /// events only. The interface applies state through the handlers.
    /// </summary>
    public class StaveShooterBase
    {
        #region Main Engine Calculations


        private bool inputEnabled;

        private bool soundEnabled;
        private bool isChallengeMode;

        private ViewStates currentViewState;

        private int lives;

        private ScoreManager scoreManager;

        DurationFactory durationFactory;

        List<int> progressTemplate;

        ISoundEffectAudioService soundeffects;

        Stave stave;

        StaveComposer composer;

        Note currentNote;

        public StaveShooterBase(ISoundEffectAudioService soundEffectService)
        {
            soundeffects = soundEffectService;
        }


        public void SetSound(bool on)
        {
            soundEnabled = on;
            soundeffects.SetSound(on);
        }

        /// <summary>
        /// Practice mode has 20 notes in the chosen level, no lives, reported as -1, and a 20-slot
        /// progress list. Challenge mode has the settings' lives, a timer with a 6-second first
        /// duration and 40 as its secondary value, and 100 notes: 10 Basic, 12 Intermediate, then
        /// Expert. A replay calls this again, so every call starts clean.
        /// </summary>
        public void StartGame(StaveShooterSettings settings)
        {
            inputEnabled = false;
            isChallengeMode = settings.IsChallengeMode;

            if (isChallengeMode)
            {
                stave = new Stave(settings, 100, false);

                this.durationFactory = new DurationFactory(40)
                {
                    InitialDuration = 6
                };

                lives = settings.Lives;
                LivesChanged?.Invoke(lives);
            }
            else
            {
                stave = new Stave(settings, 20, true);

                this.durationFactory = null;

                this.progressTemplate = (Enumerable.Repeat(0, 20)).ToList();
                PracticeProgressChanged?.Invoke(this.progressTemplate);

                lives = -1;
                LivesChanged?.Invoke(-1);
            }

            scoreManager = new ScoreManager();
            composer = new StaveComposer();

            StaveChanged?.Invoke("");
            ScoreChanged?.Invoke(0);
            UpdateState(ViewStates.Countdown);
        }

        /// <summary>
        /// Raises the event only on an actual change, and before the field is updated.
        /// </summary>
        private void UpdateState(ViewStates newState)
        {
            if (currentViewState != newState)
            {
                ViewStateChanged?.Invoke(newState);
                currentViewState = newState;
            }
        }

        /// <summary>
        /// An empty id throws even while input is disabled. Input is turned off after one note, so
        /// only the first call per note counts. The accidental counts; the octave does not.
        /// </summary>
        public void InputNote(string id)
        {
            if (id.Length < 1)
                throw new ArgumentException("Empty note given");

            if (!inputEnabled)
                return;

            inputEnabled = false;

            Note userNote = new Note(id);

            if (!Note.AreEqual(currentNote, userNote, false, true))
            {
                IncorrectNote(userNote);
                return;
            }

            if (soundEnabled)
                AudioTriggered?.Invoke(EnsembleSoundEffect.Correct);

            scoreManager.AddPoints(100, isChallengeMode);
            ScoreChanged?.Invoke(scoreManager.Score);

            if (!isChallengeMode)
            {
                // Marks the first unplayed slot (0) as right (1).
                this.progressTemplate[this.progressTemplate.IndexOf(0)] = 1;
                this.PracticeProgressChanged?.Invoke(this.progressTemplate);
            }

            var checklist = new List<StaveInputPair>()
            {
                new StaveInputPair(currentNote, true)
            };

            this.InputFeedbackTriggered?.Invoke(checklist);
        }

        private void IncorrectNote(Note userNote)
        {
            // In practice mode lives start at -1 and go further below zero here.
            lives--;
            LivesChanged?.Invoke(lives);

            if (soundEnabled)
                AudioTriggered?.Invoke(EnsembleSoundEffect.Incorrect);

            scoreManager.AddPoints(0, isChallengeMode);

            if (!isChallengeMode)
            {
                // Marks the first unplayed slot (0) as wrong (-1).
                this.progressTemplate[this.progressTemplate.IndexOf(0)] = -1;
                this.PracticeProgressChanged?.Invoke(this.progressTemplate);
            }

            var checklist = new List<StaveInputPair>()
            {
                new StaveInputPair(currentNote, true)
            };

            // A null userNote comes from a timeout, so no wrong-answer pair is added. Note's !=
            // operator calls two nulls unequal, so the test is made on object.
            if ((object)userNote != null)
            {
                checklist.Add(new StaveInputPair(userNote, false));
            }

            this.InputFeedbackTriggered?.Invoke(checklist);
        }

        public void TimerExpired()
        {
            inputEnabled = false;
            IncorrectNote(null);
        }

        public int GetFinalScore()
        {
            return scoreManager.Score;
        }

        public List<int> GetProgressNoteList()
        {
            return this.progressTemplate;
        }

        /// <summary>
        /// Ends the game when challenge lives run out, when practice has no unplayed slot left, or
        /// when the stave has no note left. Otherwise shows the next note and takes input again.
        /// </summary>
        public void Continue()
        {
            if (lives <= 0 && isChallengeMode)
            {
                this.EndGame();
                return;
            }

            if (!isChallengeMode && !this.progressTemplate.Contains(0))
            {
                this.EndGame();
                return;
            }

            // Clef and key events before the note only change what the composer draws.
            StaveEvent evt;
            do
            {
                evt = stave.NextStaveEvent();
                if (evt == null)
                {
                    this.EndGame();
                    return;
                }
                composer.LoadStaveEvent(evt);
            }
            while (evt.Type != StaveEventType.Note);

            currentNote = composer.ActiveNote;
            StaveChanged?.Invoke(composer.GetStaveString());

            if (isChallengeMode)
            {
                UpdateState(ViewStates.GameChallenge);
                NoteTimeChanged?.Invoke(durationFactory.NextDuration());
            }
            else
            {
                UpdateState(ViewStates.GameDefault);
            }

            inputEnabled = true;
        }

        private void EndGame()
        {
            UpdateState(ViewStates.Postgame);

            if (soundEnabled)
                AudioTriggered?.Invoke(EnsembleSoundEffect.GameOver);
        }


        #endregion Main Engine Calculations

        #region EventHandlers

        public delegate void AudioTriggeredHandler(EnsembleSoundEffect soundToPlay);
        public delegate void InputFeedbackTriggeredHandler(List<StaveInputPair> inputStatePairs);
        public delegate void LivesChangedHandler(int currentLives);
        public delegate void NoteTimeChangedHandler(double newTimeInSeconds);
        public delegate void PracticeProgressChangedHandler(List<int> progressTemplate);
        public delegate void ScoreChangedHandler(int currentScore);
        public delegate void StaveChangedHandler(string staveString);
        public delegate void ViewStateChangedHandler(ViewStates viewState);

        public event AudioTriggeredHandler AudioTriggered;
        public event InputFeedbackTriggeredHandler InputFeedbackTriggered;
        public event LivesChangedHandler LivesChanged;
        public event NoteTimeChangedHandler NoteTimeChanged;
        public event PracticeProgressChangedHandler PracticeProgressChanged;
        public event ScoreChangedHandler ScoreChanged;
        public event StaveChangedHandler StaveChanged;
        public event ViewStateChangedHandler ViewStateChanged;
        #endregion EventHandlers
    }
}
