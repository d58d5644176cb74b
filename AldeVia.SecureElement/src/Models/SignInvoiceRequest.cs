/*
 * Carries an invoice to sign together with the PIN for the card.
 */
using AldeVia.Models.EF;

namespace AldeVia.SecureElement.Models
{
    public class SignInvoiceRequest
    {
        public InvoiceRequest InvoiceRequest { get; set; }
        public int Pin { get; set; }
    }
}
