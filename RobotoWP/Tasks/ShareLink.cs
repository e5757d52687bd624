namespace RobotoWP.Tasks
{
    /// <summary>
    /// Handles link sharing for the application
    /// </summary>
    public static class ShareLink
    {
        /// <summary>
        /// Hyperlink sharing task; does nothing on this platform
        /// </summary>
        /// <param name="uri">URI to link to</param>
        /// <param name="title">Title of the link</param>
        /// <param name="message">Message content</param>
        public static void Show(string uri, string title, string message)
        {
        }
    }
}
