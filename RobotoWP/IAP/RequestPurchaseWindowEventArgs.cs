using System;

namespace RobotoWP.IAP
{
    /// <summary>
    /// Event arguments when we request a purchase
    /// </summary>
    internal class RequestPurchaseWindowEventArgs : EventArgs
    {
        public PurchasableItem Item { get; private set; }

        /// <summary>
        /// Constructs a new request purchase window event args
        /// </summary>
        /// <param name="item"></param>
        public RequestPurchaseWindowEventArgs(PurchasableItem item)
        {
            // Stored as given; PurchaseItem passes its argument straight through, null included.
            Item = item;
        }
    }
}
