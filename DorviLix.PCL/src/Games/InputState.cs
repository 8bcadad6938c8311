/*
 * Four states an input can show: base, active, correct, incorrect.
 */
namespace DorviLix.PCL.Games
{
    public enum InputState
    {
        Base,
        Active,
        Correct,
        Incorrect
    }
}
