/*
 * Stores one row per script file name, keyed by that name. TimeCreated defaults to the
 * construction time in ISO 8601 form.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("DeployScript")]
    public class DeployScript
    {
        [Key]
        public string FileName { get; set; }

        public string TimeCreated { get; set; } = DateTime.Now.ToIso8601();
    }
}
