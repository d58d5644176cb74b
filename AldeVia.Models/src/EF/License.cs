/*
 * Holds device licence details and converts them to and from an encrypted string.
 */
using Newtonsoft.Json;
using System;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    public class License
    {
        public string DeviceSeralNumber { get; set; }
        public string TaxNumber { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// Encrypt serializes the licence to JSON and encrypts that text.
        /// </summary>
        public string Encrypt()
        {
            return this.ToJson().Encrypt();
        }

        /// <summary>
        /// Any failure while decrypting or deserializing is swallowed and gives null, so callers
        /// must check for null.
        /// </summary>
        public static License Decrypt(string encrypted)
        {
            try
            {
                return JsonConvert.DeserializeObject<License>(encrypted.Decrypt());
            }
            catch
            {

            }
            return null;
        }
    }
}
