/*
 * A supported language stored as a row whose only column, Code, is its key.
 */
namespace AldeVia.Models.EF
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Language")]
    public class Language
    {
        [Key]
        public string Code { get; set; }
    }
}
