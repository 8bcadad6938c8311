using DorviLix.PCL.ContentLoading;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Rhythm;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Games
{
    /// <summary>
    /// The Rhythm Match engine: plays a rhythm and offers four notated phrases, one of them right.
    /// Raises events only. The interface applies state through the handlers.
    /// </summary>
    public class RhythmMatchBase
    {
        #region Main Engine Calculations


        private bool inputEnabled;

        private bool soundEnabled;
        private bool isChallengeMode;

        private ViewStates currentViewState;

        private int lives;

        private System.Random rng;

        private ScoreManager scoreManager;

        DurationFactory durationFactory;

        List<int> progressTemplate;

        ISoundEffectAudioService soundeffects;

        IRhythmAudioService rhythmAudio;

        RhythmGenerator generator;

        List<RhythmEvent> rhythmEvents;

        int eventIndex;

        string correctPhrase;

        public RhythmMatchBase(ISoundEffectAudioService soundEffectService, IRhythmAudioService rhythmAudioService)
        {
            rng = new System.Random();
            soundeffects = soundEffectService;
            rhythmAudio = rhythmAudioService;
        }


        public void SetSound(bool on)
        {
            soundEnabled = on;
            soundeffects.SetSound(on);
        }

        /// <summary>
        /// Practice mode has 10 rhythms in the chosen level, no lives, reported as -1, and a
        /// 10-slot progress list. Challenge mode has the settings' lives, a timer with a 15-second
        /// first duration and 35 as its secondary value, and 40 rhythms that grow harder. A replay
        /// calls this again, so every call starts clean.
        /// </summary>
        public void StartGame(RhythmMatchSettings settings)
        {
            inputEnabled = false;
            isChallengeMode = settings.IsChallengeMode;
            generator = new RhythmGenerator(settings.Difficulty);
            eventIndex = 0;

            if (isChallengeMode)
            {
                rhythmEvents = generator.CreateRhythmGame(40, true);

                this.durationFactory = new DurationFactory(35)
                {
                    InitialDuration = 15
                };

                lives = settings.Lives;
                LivesChanged?.Invoke(lives);
            }
            else
            {
                rhythmEvents = generator.CreateRhythmGame(10);

                this.durationFactory = null;

                this.progressTemplate = (Enumerable.Repeat(0, 10)).ToList();
                PracticeProgressChanged?.Invoke(this.progressTemplate);

                lives = -1;
                LivesChanged?.Invoke(-1);
            }

            scoreManager = new ScoreManager();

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
        /// Input is turned off after one phrase, so only the first call per rhythm counts.
        /// </summary>
        public void InputPhrase(string phrase)
        {
            if (!inputEnabled)
                return;

            inputEnabled = false;

            if (phrase != correctPhrase)
            {
                IncorrectPhrase(phrase);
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

            var checklist = new List<RhythmInputPair>()
            {
                new RhythmInputPair(correctPhrase, true)
            };

            this.InputFeedbackTriggered?.Invoke(checklist);
        }

        private void IncorrectPhrase(string userPhrase)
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

            var checklist = new List<RhythmInputPair>()
            {
                new RhythmInputPair(correctPhrase, true)
            };

            // A null userPhrase comes from a timeout, so no wrong-answer pair is added.
            if (userPhrase != null)
            {
                checklist.Add(new RhythmInputPair(userPhrase, false));
            }

            this.InputFeedbackTriggered?.Invoke(checklist);
        }

        public void TimerExpired()
        {
            inputEnabled = false;
            IncorrectPhrase(null);
        }

        public void Dispose()
        {
            rhythmAudio.Stop();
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
        /// when no rhythm is left. Otherwise writes the next rhythm's sound, offers its phrase
        /// among three mangled ones and takes input again.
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

            if (eventIndex >= rhythmEvents.Count)
            {
                this.EndGame();
                return;
            }

            RhythmEvent evt = rhythmEvents[eventIndex];
            eventIndex++;

            RhythmComposer composer = new RhythmComposer();
            composer.LoadRhythmEvent(evt);
            correctPhrase = composer.GetRhythmString();

            // Each wrong phrase swaps one beat group in a random bar; a repeat is mangled again.
            var phrases = new List<string>() { correctPhrase };
            while (phrases.Count < 4)
            {
                string mangled = composer.CreateMangled(rng.Next(0, evt.Bars.Count), generator.GetFactory(), rng.Next(0, 10000));
                if (!phrases.Contains(mangled))
                {
                    phrases.Add(mangled);
                }
            }

            if (isChallengeMode)
            {
                PhraseTimeChanged?.Invoke(durationFactory.NextDuration());
            }

            // The view loads its player from the file written here when the phrases change.
            rhythmAudio.WriteAndSetSource(evt);

            PhrasesChanged?.Invoke(Utils<string>.ShuffleList(phrases, -1));

            UpdateState(isChallengeMode ? ViewStates.GameChallenge : ViewStates.GameDefault);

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
        public delegate void InputFeedbackTriggeredHandler(List<RhythmInputPair> inputStatePairs);
        public delegate void LivesChangedHandler(int currentLives);
        public delegate void PhraseTimeChangedHandler(double newTimeInSeconds);
        public delegate void PhrasesChangedHandler(List<string> newPhrases);
        public delegate void PracticeProgressChangedHandler(List<int> progressTemplate);
        public delegate void ScoreChangedHandler(int currentScore);
        public delegate void ViewStateChangedHandler(ViewStates viewState);

        public event AudioTriggeredHandler AudioTriggered;
        public event InputFeedbackTriggeredHandler InputFeedbackTriggered;
        public event LivesChangedHandler LivesChanged;
        public event PhraseTimeChangedHandler PhraseTimeChanged;
        public event PhrasesChangedHandler PhrasesChanged;
        public event PracticeProgressChangedHandler PracticeProgressChanged;
        public event ScoreChangedHandler ScoreChanged;
        public event ViewStateChangedHandler ViewStateChanged;
        #endregion EventHandlers
    }
}
