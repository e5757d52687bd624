namespace RobotoWP.Tasks
{
    /// <summary>
    /// Static class to launch the marketplace
    /// </summary>
    public static class MarketplaceReview
    {
        /// <summary>
        /// Marketplace review task; does nothing on this platform
        /// </summary>
        public static void Show()
        {
        }
    }
}
