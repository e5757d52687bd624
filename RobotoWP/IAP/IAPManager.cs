using System;
using System.Collections.Generic;

// Handles the management of purchasing items
namespace RobotoWP.IAP
{
    /// <summary>
    /// Handles In-App Purchasing in the application
    /// </summary>
    public static class IAPManager
    {
        // manages request for IAP window
        internal static event EventHandler<RequestPurchaseWindowEventArgs> RequestWindow;

        /// <summary>
        /// List of items that can be purchased
        /// </summary>
        public static List<PurchasableItem> PurchasableItems { get; private set; }

        /// <summary>
        /// Application ID for licensing check
        /// </summary>
        public static Guid ApplicationID
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static IAPManager()
        {
            // Reading PurchasableItems before Initialize gives an empty list rather than null.
            PurchasableItems = new List<PurchasableItem>();
            initialized = false;
        }

        /// <summary>
        /// Initializes the IAP Manager with no items
        /// </summary>
        public static void Initialize()
        {
            // Same as passing null: the manager starts with an empty item list.
            Initialize(null);
        }
        
        /// <summary>
        /// triggered when the initialization is completed
        /// </summary>
        public static event EventHandler<IAPInitializedEventArgs> IAPInitialized;

        /// <summary>
        /// Set once and never reset in this class, so only the first Initialize call takes effect.
        /// </summary>
        static bool initialized;

        /// <summary>
        /// Initializes the IAPManager with a list of purchasable items
        /// </summary>
        /// <param name="items"></param>
        public static void Initialize(List<PurchasableItem> items)
        {
            // Later calls return here without replacing the list or raising IAPInitialized again,
            // so subscribe before the first call.
            if (initialized)
            {
                return;
            }

            // Null becomes an empty list; a non-null list is kept by reference, so later changes
            // by the caller show up here.
            PurchasableItems = items ?? new List<PurchasableItem>();
            initialized = true;

            // trigger the initialization event
            if (IAPInitialized != null)
            {
                // Sender is null because the class is static.
                IAPInitialized(null, new IAPInitializedEventArgs(true, string.Empty));
            }
        }

        /// <summary>
        /// Purchase an item that is for sale
        /// </summary>
        /// <param name="item"></param>
        public static void PurchaseItem(PurchasableItem item)
        {
            // raise the event requesting a purchase window
            if (RequestWindow != null)
            {
                // With no RequestWindow subscriber this call does nothing.
                RequestWindow(null, new RequestPurchaseWindowEventArgs(item));
            }
        }

        /// <summary>
        /// Triggered when the item is purchased
        /// </summary>
        public static event EventHandler<PurchaseResultEventArgs> ItemPurchased;

        /// <summary>
        /// Responds to the window event when an item is purchased
        /// </summary>
        public static void purchaseWindow_ItemPurchase(object sender, PurchaseResultEventArgs e)
        {
            if (ItemPurchased != null)
            {
                // Forwards the result unchanged with a null sender; the item's IsActive is not
                // touched here.
                ItemPurchased(null, e);
            }
        }
    }
}
