namespace RobotoWP.Tasks
{
    /// <summary>
    /// Static class to launch the marketplace
    /// </summary>
    public static class MarketplaceHub
    {
        /// <summary>
        /// Marketplace hub task; does nothing on this platform
        /// </summary>
        public static void Show()
        {
        }
    }
}
