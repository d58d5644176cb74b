/*
 * Turns fiscal processor status codes and error responses into Serbian text for display. Each
 * Translate overload maps a known StatusCode or ManufacturerStatusCode value to a fixed message.
 * The string overload decides which enum a raw code belongs to. Resolve builds a multi-line
 * message from an ErrorResponse by running every model error through that string overload.
 */
using System;
using System.Linq;
using System.Text;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;

namespace AldeVia.Monitor.Helpers;

public static class ErrorResponseHandler
{
    public static string Translate(this StatusCode statusCode)
    {
        // Any value without an arm here throws, so each new StatusCode member needs its own
        // message or translating it will fail at runtime.
        return statusCode switch
        {
            StatusCode.AllIsGood => "Sve je u redu",
            StatusCode.PinIsCorrect => "PIN je tačan",
            StatusCode.InternetIsAvailable => "Internet je dostupan",
            StatusCode.InternetIsUnavailable => "Internet nije dostupan",
            StatusCode.CapacityIsAt90Percent => "Kapacitet je na 90% popunjenosti",
            StatusCode.SmartCardIsNotPresent => "Smart kartica nije prisutna",
            StatusCode.YouMustDoAuditFirst => "Morate uraditi Audit",
            StatusCode.YouMustEnterPin => "Morate uneti PIN",
            StatusCode.IndeterminateWarning => "Neodređeno upozorenje",
            StatusCode.PinIsIncorrect => "PIN je netačan",
            StatusCode.CardIsLocked => "Kartica je zaključana",
            StatusCode.SecurityElementIsLocked => "Bezbednosni element je zaključan, morate uraiti Audit",
            StatusCode.UnsuccessfulCommunicationWithSecurityElement => "Neuspešna komunikacija sa bezbednosim elementom",
            StatusCode.SecurityElementDoesNotSupportTheAppropriateProtocol => "Bezbednosni element ne podržava odgovarajući protokol",
            StatusCode.IncorrectTaxRates => "Neispravne poreske stope",
            StatusCode.LPFRNotConfigured => "LPFR nije konfigurisan",
            StatusCode.FieldIsRequired => "Polje je obavezno",
            StatusCode.FieldHasTooLongLength => "Polje ima preveliku dužinu",
            StatusCode.FieldHasTooShortLength => "Polje ima premalu dužinu",
            StatusCode.FieldHasInvalidLength => "Polje ima neispravnu dužinu",
            StatusCode.FieldHasNotAllowedValue => "Polje ima vrednost koja nije dozvoljena",
            StatusCode.FieldHasInvalidValue => "Polje ima neispravnu vrednost",
            StatusCode.DataFormatIsInvalid => "Format podataka je neispravan",
            StatusCode.ListHasNotEnoughItems => "Lista nema dovoljno podataka",
            StatusCode.ListHasTooMuchItems => "Lista ima previše podataka",
            _ => throw new Exception($"Unexpected statusCode: {statusCode}")
        };
    }

    public static string Translate(this ManufacturerStatusCode manufacturerStatusCode)
    {
        // Only two manufacturer codes have messages; every other value throws, just as with
        // StatusCode.
        return manufacturerStatusCode switch
        {
            ManufacturerStatusCode.CertificateExpired => "Sertifikat je istekao",
            ManufacturerStatusCode.ServerError => "Greška na serveru",
            _ => throw new Exception($"Unexpected manufacturerStatusCode: {manufacturerStatusCode}")
        };
    }

    public static string Translate(this string statusCode)
    {
        // StatusCode is tried before ManufacturerStatusCode, so a string accepted by both is
        // translated as a StatusCode. A string that matches neither is returned unchanged, which
        // lets free-text errors pass through as they are.
        if (statusCode.IsValidEnum<StatusCode>())
        {
            return statusCode.ToEnum<StatusCode>().Translate();
        }
        else if (statusCode.IsValidEnum<ManufacturerStatusCode>())
        {
            return statusCode.ToEnum<ManufacturerStatusCode>().Translate();
        }
        else
        {
            return statusCode;
        }
    }

    public static string Resolve(this ErrorResponse errorResponse)
    {
        // Each part goes on its own line: the top-level Message first, then one line per model
        // error. With no message and a null ModelState the result is an empty string.
        StringBuilder resolvedMessages = new StringBuilder();

        if (errorResponse.Message.HasValue())
            resolvedMessages.AppendLine(errorResponse.Message);

        if (errorResponse.ModelState != null)
        {
            foreach (ModelError modelError in errorResponse.ModelState)
            {
                // For Property "Pin" with the single error "FieldIsRequired", if that string is
                // recognised as a StatusCode, the line is " - Pin: Polje je obavezno". Without a
                // property only " - Polje je obavezno" is written.
                if (modelError.Property.HasValue())
                    resolvedMessages.AppendLine(
                        $" - {modelError.Property}: {string.Join(", ", modelError.Errors.Select(e => e.Translate()))}");
                else
                    resolvedMessages.AppendLine($" - {string.Join(", ", modelError.Errors.Select(e => e.Translate()))}");
            }
        }

        return resolvedMessages.ToString();
    }
}
