/*
 * Runs a one-shot asynchronous timer: Start awaits a delay of WaitTime, then raises TimerElapsed
 * with the note token and game ID stored by the constructor, so a handler can tell which timer
 * fired. IsRunning is set to true when Start begins.
 */
using DorviLix.PCL.Notes;
using System;
using System.Threading.Tasks;

namespace ZalneDorForms
{
    public class ThreadTimer
    {
        private string noteToken;
        private int gameID;

        public void Stop()
        {
            IsRunning = false;
        }

        // Constructor
        public ThreadTimer(int waitTime, string token, int gameID)
        {
            WaitTime = waitTime;
            noteToken = token;
            this.gameID = gameID;
        }

        // This event will be triggered when the timer elapses
        public event Elapsed TimerElapsed;

        // Method to trigger the event
        protected virtual void OnTimerElapsed()
        {
            // The null-conditional call skips raising the event when no handler is subscribed.
            TimerElapsed?.Invoke(noteToken, gameID);
        }

        public delegate void Elapsed(string token, int gameID);

        // Timer properties
        private int _waitTime;

        public int WaitTime
        {
            get { return _waitTime; }
            set { _waitTime = value; }
        }

        private bool _isRunning;

        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }

        public async Task Start()
        {
            IsRunning = true;
            // Task.Delay reads WaitTime as milliseconds, so a value of 500 raises the event about
            // half a second after Start.
            await Task.Delay(WaitTime);
            OnTimerElapsed();
            IsRunning = false;
        }
    }
}
