namespace RobotoWP.Tasks
{
    /// <summary>
    /// Handles email composition chooser
    /// </summary>
    public static class EmailCompose
    {
        /// <summary>
        /// Email composition (with recipient and subject); does nothing on this platform
        /// </summary>
        /// <param name="to">To email</param>
        /// <param name="subject">Email subject</param>
        public static void Show(string to, string subject)
        {
        }

        /// <summary>
        /// Email composition (with recipient, subject, and body text); does nothing on this platform
        /// </summary>
        /// <param name="to">To email</param>
        /// <param name="subject">Email subject</param>
        /// <param name="body">email body text</param>
        public static void Show(string to, string subject, string body)
        {
        }

        /// <summary>
        /// Email composition (with recipient, CC, subject, and body text); does nothing on this platform
        /// </summary>
        /// <param name="to">To email</param>
        /// <param name="cc">CC email</param>
        /// <param name="subject">Email subject</param>
        /// <param name="body">email body text</param>
        public static void Show(string to, string cc, string subject, string body)
        {
        }

        /// <summary>
        /// Email composition (with recipient, CC, BCC, subject, and body text); does nothing on this platform
        /// </summary>
        /// <param name="to">To email</param>
        /// <param name="cc">CC email</param>
        /// <param name="bcc">BCC email</param>
        /// <param name="subject">Email subject</param>
        /// <param name="body">email body text</param>
        public static void Show(string to, string cc, string bcc, string subject, string body)
        {
        }
    }
}
