/*
 * Runs one round of a note-naming game and reports everything to the UI through events. StartGame
 * must run first. It resets the flags and sets up either challenge mode, with a DurationFactory
 * and three lives, or practice mode, with a twenty-slot progress list and lives shown as -1, then
 * moves the view to Countdown. After that, InputNote marks progress and sends positive feedback,
 * TimerExpired goes through IncorrectNote to cost a life, and Continue ends a challenge run once
 * lives reach zero. Audio events fire only while SetSound has sound on.
 */
using DorviLix.PCL.ContentLoading;
using DorviLix.PCL.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;


namespace DorviLix.PCL.Games
{
    public class PerfectPitchBase
    {
        #region Main Engine Calculations


        /// <summary>
        /// Gate for InputNote. StartGame and each accepted note clear it, so at most one note is
        /// taken until it is set again.
        /// </summary>
        private bool inputEnabled;

        private bool soundEnabled;
        private bool isChallengeMode;
        private bool isGameOver;

        private ViewStates currentViewState;

        /// <summary>
        /// Remaining lives. In practice mode it holds -1, the value sent to listeners, and Continue
        /// checks it only in challenge mode.
        /// </summary>
        private int lives;
            
        private System.Random rng;

        private ScoreManager scoreManager;

        private System.Diagnostics.Stopwatch stopwatch;

        DurationFactory durationFactory;
        
        /// <summary>
        /// Practice progress with one slot per question: 0 is open and 1 is answered. InputNote
        /// fills the first open slot and passes this same list object to listeners each time.
        /// </summary>
        List<int> progressTemplate;        

        ISoundEffectAudioService soundeffects;

        /// <summary>
        /// Only the sound service is set here. Game state, the score manager and the stopwatch come
        /// from StartGame, so StartGame must run before TimerExpired, whose path uses the score
        /// manager.
        /// </summary>
        public PerfectPitchBase(ISoundEffectAudioService soundEffectService)
        {
            rng = new System.Random();
            soundeffects = soundEffectService;
        }
                

        /// <summary>
        /// Keeps the flag that gates AudioTriggered and also passes it on to the sound service.
        /// </summary>
        public void SetSound(bool on)
        {
            soundEnabled = on;
            soundeffects.SetSound(on);
        }

        public void StartGame(string settings)
        {
            inputEnabled = false;
            isGameOver = false;

            // setup the duration manager (for the timer) depending on the game mode
            if (isChallengeMode)
            {
                var secondary = 35;

                this.durationFactory = new DurationFactory(secondary)
                {
                    InitialDuration = 15
                };

                lives = 3;
                    LivesChanged?.Invoke(lives);
            }
            else
            {
                this.durationFactory = null;

                int template = 20;


                // Builds a fresh list each game, so a listener still holding the previous game's
                // list does not see the new round's changes.
                this.progressTemplate = (Enumerable.Repeat(0, template)).ToList();
                    PracticeProgressChanged?.Invoke(this.progressTemplate);

                lives = -1;
                    LivesChanged?.Invoke(-1);
            }

            stopwatch = new Stopwatch();
            scoreManager = new ScoreManager();
            

                NotationChanged?.Invoke("");
                ScoreChanged?.Invoke(0);
            // If the view is already Countdown, as when StartGame runs twice in a row, no
            // ViewStateChanged is raised.
            UpdateState(ViewStates.Countdown);
        }

        private void UpdateState(ViewStates newState)
        {
            // Raises the event only on a real change, and does so before storing the new state.
            if (currentViewState != newState)
            {
                    ViewStateChanged?.Invoke(newState);
                currentViewState = newState;
            }
        }

        public void InputNote(string id)
        {
            // This check runs before the input gate, so an empty id throws even while input is
            // disabled.
            if (id.Length < 1)
                throw new ArgumentException("Empty note given");

            if (!inputEnabled)
                return;

            // Cleared first, so repeated input is ignored until the gate is set again.
            inputEnabled = false;

            if (soundEnabled)
                AudioTriggered?.Invoke(EnsembleSoundEffect.Correct);

            if (!isChallengeMode)
            {
                // Fills the first open slot. Once all twenty slots are 1, IndexOf returns -1 and
                // the indexer throws ArgumentOutOfRangeException.
                this.progressTemplate[this.progressTemplate.IndexOf(0)] = 1;
                    this.PracticeProgressChanged?.Invoke(this.progressTemplate);
            }

            var checklist = new List<InputPair>()
            {
                new InputPair("", true)
            };

                this.InputFeedbackTriggered?.Invoke(checklist);
        }

        /// <summary>
        /// Costs a life and plays the incorrect sound if sound is enabled. It then sends feedback:
        /// one pair flagged true, plus the user's note flagged false when one is given.
        /// </summary>
        private void IncorrectNote(string userNote)
        {
            lives--;
            LivesChanged?.Invoke(lives);

            if (soundEnabled)
                AudioTriggered?.Invoke(EnsembleSoundEffect.Incorrect);

            scoreManager.AddPoints(0, isChallengeMode);


            var checklist = new List<InputPair>()
            {
                new InputPair("", true)
            };

            if (userNote != null)
            {
                checklist.Add(new InputPair(userNote, false));
            }

                this.InputFeedbackTriggered?.Invoke(checklist);
        }

        public void TimerExpired()
        {
            // Passes null, so the feedback list holds only the pair flagged true.
            IncorrectNote(null);
        }

        public void Dispose()
        {
        }

        public int GetFinalScore()
        {
                return 0;
        }

        public List<int> GetProgressNoteList()
        {
            return this.progressTemplate;
        }

        public void Continue()
        {
            // Practice runs never end here, because the lives check applies only in challenge
            // mode. In every other case the method does nothing.
            if (lives <= 0 && isChallengeMode)
            {
                this.EndGame();
                return;
            }
        }

        private void EndGame()
        {
            UpdateState(ViewStates.Postgame);
            isGameOver = true;
        }


        #endregion Main Engine Calculations

        #region EventHandlers

        public delegate void AudioTriggeredHandler(EnsembleSoundEffect soundToPlay);
        public delegate void InputFeedbackTriggeredHandler(List<InputPair> inputStatePairs);
        public delegate void LivesChangedHandler(int currentLives);
        public delegate void PracticeProgressChangedHandler(List<int> progressTemplate);
        public delegate void ScoreChangedHandler(int currentScore);
        public delegate void StaveDisplayChangedHandler(string staveString);
        public delegate void TimeChangedHandler(double newTimeInSeconds);
        public delegate void ViewStateChangedHandler(ViewStates viewState);

        /// <summary>
        /// Each event is raised with the null-conditional operator, so raising it does nothing when
        /// there are no subscribers.
        /// </summary>
        public event AudioTriggeredHandler AudioTriggered;
        public event InputFeedbackTriggeredHandler InputFeedbackTriggered;
        public event LivesChangedHandler LivesChanged;
        public event PracticeProgressChangedHandler PracticeProgressChanged;
        public event ScoreChangedHandler ScoreChanged;
        public event StaveDisplayChangedHandler NotationChanged;
        public event TimeChangedHandler TimeChanged;
        public event ViewStateChangedHandler ViewStateChanged;
        #endregion EventHandlers
    }
}
