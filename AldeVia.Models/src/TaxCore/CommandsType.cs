/*
 * Kinds of TaxCore command, with values 0 to 4 set explicitly.
 */
namespace AldeVia.Models.TaxCore
{
    public enum CommandsType
    {
        SetTaxRates = 0,
        SetTimeServerUrl = 1,
        SetVerificationUrl = 2,
        ForwardSecureElementDirective = 3,
        SetTaxCoreConfiguration = 4
    }
}
