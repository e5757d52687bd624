using System;

namespace RobotoWP.Input
{
    /// <summary>
    /// Handles software keyboard management for the application
    /// </summary>
    public static class Keyboard
    {
        /// <summary>
        /// Raised when keyboard needs to be launched
        /// </summary>
        internal static event EventHandler<RequestKeyboardWindowEventArgs> RequestWindow;

        /// <summary>
        /// Whether or not the keyboard is open (only open one at a time)
        /// </summary>
        static bool keyboardOpen;

        /// <summary>
        /// Static constructor
        /// </summary>
        static Keyboard()
        {
            keyboardOpen = false;
        }

        /// <summary>
        /// Shows an empty keyboard instance
        /// </summary>
        /// <param name="title">Title of the keyboard window</param>
        /// <param name="description">instructions of the window</param>
        public static void ShowKeyboard(string title, string description)
        {
            // Uses an empty string rather than null for the default text.
            ShowKeyboard(title, description, string.Empty);
        }
        
        /// <summary>
        /// Shows a keyboard with default form values
        /// </summary>
        /// <param name="title">Title of the keyboard window</param>
        /// <param name="description">instructions of the window</param>
        /// <param name="defaultText">Default, suggested text to use</param>
        public static void ShowKeyboard(string title, string description, string defaultText)
        {
            // Input stays visible unless the four-argument overload is used.
            ShowKeyboard(title, description, defaultText, false);
        }
        
        /// <summary>
        /// Shows a keyboard with advanced options
        /// </summary>
        /// <param name="title">Title of the keyboard window</param>
        /// <param name="description">instructions of the window</param>
        /// <param name="defaultText">Default, suggested text to use</param>
        /// <param name="hideInput">hides input if true (password input or similar)</param>
        public static void ShowKeyboard(string title, string description, string defaultText, bool hideInput)
        {
            // A request made while a keyboard is open is dropped, not queued; the flag clears only
            // in keyboardWindow_KeyboardClosed.
            if (!keyboardOpen)
            {
                // Set before raising the event, so a handler that calls ShowKeyboard again from
                // inside it is ignored.
                keyboardOpen = true;

                // raise the event
                if (RequestWindow != null)
                {
                    // send a request for the software keyboard window
                    RequestWindow(null, new RequestKeyboardWindowEventArgs(title, description, defaultText, hideInput));
                }
            }
        }

        /// <summary>
        /// Closed window, reset closing boolean flag
        /// </summary>
        public static void keyboardWindow_KeyboardClosed(object sender, KeyboardResultEventArgs e)
        {
            // Cleared before KeyboardClosed is raised, so a handler can open a new keyboard from
            // inside that event.
            keyboardOpen = false;

            // raise window closed event
            if (KeyboardClosed != null)
            {
                // The result passes through unchanged with a null sender.
                KeyboardClosed(null, e);
            }
        }

        /// <summary>
        /// Raised when the software keyboard is closed
        /// </summary>
        public static event EventHandler<KeyboardResultEventArgs> KeyboardClosed;
    }
}
