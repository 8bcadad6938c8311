/*
 * Declares the same eight update methods as IBASEGAME: score, lives, notation string, view state,
 * input feedback pairs, sound effect, time in seconds and practice progress, with matching
 * parameter types.
 */
using DorviLix.PCL.Data;
using DorviLix.PCL.NoteStructures;
using DorviLix.PCL.Notes;
using Plugin.Settings;
using System.Collections.Generic;

namespace DorviLix.PCL.Games
{
    public interface IPerfectPitch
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
