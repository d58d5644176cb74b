/*
 * Gives derived entities an int primary key Id that JSON serialization skips.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace AldeVia.Models.EF
{
    public abstract class BaseEntity
    {
        [JsonIgnore]
        [Key]
        public int Id { get; set; }
    }
}
