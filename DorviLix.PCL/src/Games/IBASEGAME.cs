/*
 * Declares update methods an implementer receives: score, lives, notation string, view state,
 * input feedback pairs, a sound effect to play, time in seconds and practice progress.
 */
using System.Collections.Generic;
using DorviLix.PCL.Core;

namespace DorviLix.PCL.Games
{
    public interface IBASEGAME
    {
        void ScoreChanged(int currentScore);
        void LivesChanged(int currentLives);
        void NotationChanged(string staveString);
        void ViewStateChanged(ViewStates viewState);
        void InputFeedbackTriggered(List<InputPair> inputStatePairs);
        void AudioTriggered(EnsembleSoundEffect soundToPlay);
        void TimeChanged(double newTimeInSeconds);
        void PracticeProgressChanged(List<int> progressTemplate);
    }
}
