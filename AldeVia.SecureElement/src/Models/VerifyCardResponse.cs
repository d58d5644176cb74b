/*
 * Result of a card check: its message type and, when a reader exists, its name.
 */
using AldeVia.Models.EF;

namespace AldeVia.SecureElement.Models
{
    public class VerifyCardResponse
    {
        public MessageType MessageType { get; set; }
        public string? ReaderName { get; set; }
    }
}
