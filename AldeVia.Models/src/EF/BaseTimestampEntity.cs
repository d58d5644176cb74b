/*
 * Adds TimeCreated, stamped at construction as UTC ISO 8601 text through ToIso8601.
 */
using Newtonsoft.Json;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    public abstract class BaseTimestampEntity : BaseEntity
    {
        [JsonIgnore]
        public string TimeCreated { get; set; } = DateTime.Now.ToIso8601();
    }
}
