/*
 * Declares update methods like IBASEGAME's, but with a stave string in place of notation, stave
 * input feedback pairs and a note time in seconds. It keeps the score, lives, view state, sound
 * and practice progress methods.
 */
using System.Collections.Generic;
using DorviLix.PCL.NoteStructures;
using DorviLix.PCL.Notes;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using Plugin.Settings;

namespace DorviLix.PCL.Games
{
    public interface IStaveShooter
    {
        void ScoreChanged(int currentScore);
        void LivesChanged(int currentLives);
        void StaveChanged(string staveString);
        void ViewStateChanged(ViewStates viewState);
        void InputFeedbackTriggered(List<StaveInputPair> inputStatePairs);
        void AudioTriggered(EnsembleSoundEffect soundToPlay);
        void NoteTimeChanged(double newTimeInSeconds);
        void PracticeProgressChanged(List<int> progressTemplate);
    }
}
