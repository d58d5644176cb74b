/*
 * Pairs an int Pin with a ServiceURL string; nothing here validates either value.
 */
namespace AldeVia.Models.Settings
{
    public class SmartCardSettings
    {
        public int Pin { get; set; }
        public string ServiceURL { get; set; }
    }
}
