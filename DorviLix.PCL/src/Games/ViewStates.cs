/*
 * Five view phases: pregame, countdown, two in-game states, postgame.
 */
namespace DorviLix.PCL.Games
{
    public enum ViewStates
    {
        Pregame,
        Countdown,
        GameDefault,
        GameChallenge,
        Postgame  
    }

    
}
