/*
 * Pairs a token string with the DateTime at which it expires.
 */
namespace AldeVia.Models.TaxCore
{
    public class TokenResponse
    {
        public string Token { get; set; }
        public DateTime ExpiresAt { get; set; }
    }
}
