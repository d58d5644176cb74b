/*
 * Holds a Folder string and an UpdateTime stored as a TimeSpan.
 */
namespace AldeVia.Models.Settings
{
    public class ServiceSettings
    {
        public string Folder { get; set; }
        public TimeSpan UpdateTime { get; set; }
    }
}
