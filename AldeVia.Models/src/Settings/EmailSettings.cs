/*
 * Binds the mail server host and port, login credentials, sender and recipient addresses, and the
 * sender's display name.
 */
namespace AldeVia.Models.Settings
{
    public class EmailSettings
    {
        public string Host { get; set; }
        public string DisplayName { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
    }
}
