namespace RobotoWP.Tasks
{
    /// <summary>
    /// Static class to launch the marketplace
    /// </summary>
    public static class MarketplaceSearch
    {
        /// <summary>
        /// Marketplace search task; does nothing on this platform
        /// </summary>
        /// <param name="searchTerms">Search terms to find</param>
        public static void Show(string searchTerms)
        {
        }
    }
}
