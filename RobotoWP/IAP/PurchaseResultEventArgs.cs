using System;

namespace RobotoWP.IAP
{
    /// <summary>
    /// Result event arguments
    /// </summary>
    public class PurchaseResultEventArgs : EventArgs
    {
        /// <summary>
        /// Whether or not the purchase was successful
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// Item that was purchased
        /// </summary>
        public PurchasableItem Item { get; private set; }

        /// <summary>
        /// Error message
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Constructs new result event arguments
        /// </summary>
        /// <param name="successful"></param>
        /// <param name="item"></param>
        /// <param name="errorMessage"></param>
        internal PurchaseResultEventArgs(bool successful, PurchasableItem item, string errorMessage)
        {
            // Only this assembly creates results, and IAPManager forwards them unchanged to
            // ItemPurchased. Item and ErrorMessage are stored as given, with no null checks.
            Successful = successful;
            Item = item;
            ErrorMessage = errorMessage;
        }
    }
}
