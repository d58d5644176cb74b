/*
 * Cache keys with no explicit numbers, so each takes its position from zero. Inserting a member
 * shifts the value of every member after it.
 */
namespace AldeVia.Models.EF
{
    public enum CacheKey
    {
        ApplicationSettings,
        Token,
        SupportedLanguages,
        Translations,
        TaxRateGroups,
        IsPinRequired,
        TaxCoreSettings,
        License,

        X509Certificate,
        CertificateData,
        PublicKey,

        SecureElement,

        HttpClient,
        HttpClientHandler
    }
}
