/*
 * Numeric status codes used in API responses, such as PinIsCorrect from PIN checks. Each value is
 * set explicitly, so renumbering a member changes what clients receive.
 */
namespace AldeVia.Models.Response
{
    public enum StatusCode
    {
        AllIsGood = 0,
        PinIsCorrect = 100,
        InternetIsAvailable = 210,
        InternetIsUnavailable = 220,
        CapacityIsAt90Percent = 1100,
        SmartCardIsNotPresent = 1300,
        YouMustDoAuditFirst = 1400,
        YouMustEnterPin = 1500,
        IndeterminateWarning = 1999,
        PinIsIncorrect = 2100,
        CardIsLocked = 2110,
        SecurityElementIsLocked = 2210,
        UnsuccessfulCommunicationWithSecurityElement = 2220,
        SecurityElementDoesNotSupportTheAppropriateProtocol = 2230,
        IncorrectTaxRates = 2310,
        LPFRNotConfigured = 2400,
        FieldIsRequired = 2800,
        FieldHasTooLongLength = 2801,
        FieldHasTooShortLength = 2802,
        FieldHasInvalidLength = 2803,
        FieldHasNotAllowedValue = 2804,
        /// <summary>
        /// PinController returns this code when the PIN body does not parse as an integer.
        /// </summary>
        FieldHasInvalidValue = 2805,
        DataFormatIsInvalid = 2806,
        ListHasNotEnoughItems = 2807,
        ListHasTooMuchItems = 2808
    }
}
