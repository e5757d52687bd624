using System;

namespace RobotoWP.Input
{
    /// <summary>
    /// Contains event args for the software keyboard
    /// </summary>
    public class KeyboardResultEventArgs : EventArgs
    {
        /// <summary>
        /// Text emitted from keyboard close event
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Constructs a new result event
        /// </summary>
        /// <param name="text"></param>
        internal KeyboardResultEventArgs(string text)
        {
            // Stored as given; the internal constructor means only this assembly produces results
            // for KeyboardClosed.
            Text = text;
        }
    }
}
