using System;

namespace RobotoWP.Input
{
    /// <summary>
    /// Contains event args for requests to open the software keyboard
    /// </summary>
    internal class RequestKeyboardWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Title of the window
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Description of the window
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Default text when the window opens
        /// </summary>
        public string DefaultText { get; private set; }

        /// <summary>
        /// Whether or not to hide text input
        /// </summary>
        public bool HideInput { get; private set; }

        /// <summary>
        /// Constructs a new request event
        /// </summary>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="defaultText"></param>
        /// <param name="hideInput"></param>
        public RequestKeyboardWindowEventArgs(string title, string description, string defaultText, bool hideInput)
        {
            // The shorter ShowKeyboard overloads supply an empty DefaultText and a false
            // HideInput; Title and Description are stored as passed, with no null check.
            Title = title;
            Description = description;
            DefaultText = defaultText;
            HideInput = hideInput;
        }
    }
}
