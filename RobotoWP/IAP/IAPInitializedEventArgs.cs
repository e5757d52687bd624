using System;

namespace RobotoWP.IAP
{
    /// <summary>
    /// Initialization event arguments
    /// </summary>
    public class IAPInitializedEventArgs : EventArgs
    {
        /// <summary>
        /// Whether or not the IAP Manager initialized successful
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// Error message, if there is one
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Constructs a new IAPInitializedEvent
        /// </summary>
        /// <param name="successful"></param>
        /// <param name="errorMessage"></param>
        internal IAPInitializedEventArgs(bool successful, string errorMessage)
        {
            // The constructor is internal, so outside code only reads these values;
            // IAPManager.Initialize creates them with true and an empty, non-null message.
            Successful = successful;
            ErrorMessage = errorMessage;
        }
    }
}
