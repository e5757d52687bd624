namespace RobotoWP.Tasks
{
    /// <summary>
    /// Handles opening the web browser for applications
    /// </summary>
    public static class WebBrowser
    {
        /// <summary>
        /// Web browser task; does nothing on this platform
        /// </summary>
        /// <param name="uri">URI of the web page to be loaded</param>
        public static void Show(string uri)
        {
        }
    }
}
