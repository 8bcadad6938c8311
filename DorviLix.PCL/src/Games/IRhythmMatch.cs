/*
 * Declares update methods for score, lives, view state, rhythm input feedback pairs, sound effect,
 * phrase time in seconds, a list of phrase strings and practice progress. Unlike IBASEGAME, it has
 * no notation method.
 */
using System.Collections.Generic;
using DorviLix.PCL.Audio;
using DorviLix.PCL.Notes;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using Plugin.Settings;
using DorviLix.PCL.Rhythm;

namespace DorviLix.PCL.Games
{
    public interface IRhythmMatch
    {
        void ScoreChanged(int currentScore);
        void LivesChanged(int currentLives);
        void ViewStateChanged(ViewStates viewState);
        void InputFeedbackTriggered(List<RhythmInputPair> inputStatePairs);
        void AudioTriggered(EnsembleSoundEffect soundToPlay);
        void PhraseTimeChanged(double newTimeInSeconds);
        void PhrasesChanged(List<string> newPhrases);
        void PracticeProgressChanged(List<int> progressTemplate);
    }
}
