using System;

namespace RobotoWP.Tasks
{
    /// <summary>
    /// Static class to launch the marketplace
    /// </summary>
    public static class MarketplaceDetail
    {
        /// <summary>
        /// Marketplace detail task; does nothing on this platform
        /// </summary>
        /// <param name="contentIdentifier">Guid of application</param>
        public static void Show(string contentIdentifier)
        {
        }
    }
}
