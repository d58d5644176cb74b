/*
 * Turns the result of looking for a card reader and card into one pass/fail flag and one status
 * code string.
 */
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using PCSC.Iso7816;

namespace AldeVia.SecureElement.Models
{
    public class ReaderResponse
    {
        public IsoReader Reader { get; set; }
        public bool IsCardPresent { get; set; }
        public bool IsCardValid { get; set; }

        /// <summary>
        /// True only when a reader was found and its card is both present and valid.
        /// </summary>
        public bool Success => Reader != null && IsCardPresent && IsCardValid;

        public string Status
        {
            get
            {
                // Checks run in the order reader, card presence, card validity, so the first
                // missing condition decides the code; with no reader, the card flags are not
                // looked at.
                if (Reader == null) return ManufacturerStatusCode.NoReaderFound.ToStingCode();
                if (!IsCardPresent) return StatusCode.SmartCardIsNotPresent.ToStingCode();
                if (!IsCardValid) return ManufacturerStatusCode.CardIsInvalid.ToStingCode();
                return StatusCode.AllIsGood.ToStingCode();
            }
        }
    }
}
