/*
 * One translated text: the Value shown for a Key in the language given by LanguageCode.
 */
namespace AldeVia.Models.EF
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Translation")]
    public class Translation
    {
        public string Key { get; set; }
        public string LanguageCode { get; set; }
        public string Value { get; set; }
    }
}
