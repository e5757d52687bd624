namespace RobotoWP.Tasks
{
    /// <summary>
    /// Handles status sharing for the application
    /// </summary>
    public static class ShareStatus
    {
        /// <summary>
        /// Status sharing task; does nothing on this platform
        /// </summary>
        /// <param name="status">Message content to share</param>
        public static void Show(string status)
        {
        }
    }
}
