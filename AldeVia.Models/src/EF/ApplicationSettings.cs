/*
 * Maps each row of the ApplicationSettings table to a name/value pair. The primary key is an
 * ApplicationSettingsType value, so each enum value can own at most one row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AldeVia.Models.EF
{
    [Table("ApplicationSettings")]
    public class ApplicationSettings
    {
        [Key]
        public ApplicationSettingsType Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
