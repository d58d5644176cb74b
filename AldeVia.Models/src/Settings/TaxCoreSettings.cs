/*
 * Holds the subject name, API URL and Uid. TokenServiceURL and Pin carry JsonIgnore, so
 * Newtonsoft.Json serialization leaves them out.
 */
using Newtonsoft.Json;

namespace AldeVia.Models.Settings
{
    public class TaxCoreSettings
    {
        public string SubjectName { get; set; }
        public string ApiUrl { get; set; }
        public string Uid { get; set; }
        [JsonIgnore]
        public string TokenServiceURL { get; set; }
        [JsonIgnore]
        public int Pin { get; set; }
    }
}
