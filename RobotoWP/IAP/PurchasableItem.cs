namespace RobotoWP.IAP
{
    /// <summary>
    /// Types of purchaseable objects
    /// </summary>
    public enum PurchasableType : int
    {
        /// <summary>
        /// Underlying values follow declaration order: Consumable 0, Durable 1, Unknown 2;
        /// reordering changes any stored numbers.
        /// </summary>
        Consumable,
        Durable,
        Unknown
    };

    /// <summary>
    /// Stores properties of an item that is purchasable
    /// </summary>
    public class PurchasableItem
    {
        public string Description { get; private set; }
        public string FormattedPrice { get; private set; }
        public string Name { get; private set; }
        public string ProductID { get; private set; }
        public PurchasableType PurchasableType { get; private set; }
        /// <summary>
        /// Tag has a private setter and the constructor never assigns it, so it stays null.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Whether or not the item is active (purchased and/or durable)
        /// </summary>
        public bool IsActive { get; internal set; }

        /// <summary>
        /// Constructs a new purchasable item
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="formattedPrice"></param>
        /// <param name="purchasableType"></param>
        public PurchasableItem(string productId, string name, string description, string formattedPrice, PurchasableType purchasableType)
        {
            ProductID = productId;
            Name = name;
            Description = description;
            FormattedPrice = formattedPrice;
            PurchasableType = purchasableType;
            // Starts inactive; only code in this assembly can change it.
            IsActive = false;
        }
    }
}
