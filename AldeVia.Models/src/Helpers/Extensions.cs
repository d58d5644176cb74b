/*
 * Collects helpers for parsing and validating raw string fields, plus formatting, JSON, byte and
 * network helpers. The Validate methods check a string in steps and report problems to an
 * IErrorContainer as StatusCode values tagged with the field name. They build on the Is and To
 * parsers above them, so validation and conversion accept the same input. ValidateDecimal,
 * ValidateEnum and ValidateCollection stop at the first failure.
 */
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;
using AldeVia.Models.Response;

namespace AldeVia.Models.Helpers
{
    public static class Extensions
    {
        public static bool IsValidDecimal(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // NumberStyles.Any with the invariant culture accepts signs, grouping commas,
            // exponents and surrounding spaces, with a dot as the decimal point.
            if (!decimal.TryParse(value,  NumberStyles.Any, CultureInfo.InvariantCulture, out _))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank or unparsable text yields 0 rather than an error. With decimals set, the value is
        /// rounded half away from zero, so "2.345" with 2 gives 2.35.
        /// </summary>
        public static decimal ToDecimal(this string value, int? decimals = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            if (!decimal.TryParse(value,  NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
            {
                return 0;
            }

            if (decimals != null)
            {
                return result.Round(decimals.Value);
            }

            return result;
        }

        public static decimal Round(this decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static bool IsValidDateTime(this string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // DateTime.TryParse here uses the current culture, so which strings count as valid
            // depends on the machine's settings.
            if (!DateTime.TryParse(value, out _))
            {
                return false;
            }

            return true;
        }

        public static DateTime? ToUniversalDateTime(this string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (!DateTime.TryParse(value, out DateTime result))
            {
                return null;
            }

            // A parsed value without an offset has Unspecified kind, and ToUniversalTime treats it
            // as local time.
            return result.ToUniversalTime();
        }

        public static bool IsValidEnum<TEnum>(this string value)
            where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // The case-insensitive parse also accepts numeric strings. IsDefined is needed to
            // reject numbers such as "99" that match no member.
            if (!Enum.TryParse(value, true, out TEnum result))
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(TEnum), result))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank or unparsable text returns default(TEnum). There is no IsDefined check here, so a
        /// numeric string converts even when no member matches.
        /// </summary>
        public static TEnum ToEnum<TEnum>(this string value)
            where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default;
            }

            if (!Enum.TryParse(value, true, out TEnum result))
            {
                return default;
            }

            return result;
        }


        public static bool HasValue(this string? value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        public static void ValidateDecimal(this string? value, string filedName, IErrorContainer errorContainer, int precision, int scale, decimal minValue = 0, decimal maxValue = decimal.MaxValue)
        {
            // The text before the first dot is measured against precision and the text after it
            // against scale, counting every character, including a sign or grouping commas. For
            // example, "123.456" with scale 2 fails with FieldHasInvalidValue.
            var parts = value?.Split('.');

            if (!value.HasValue())
            {
                errorContainer.AddError(StatusCode.FieldIsRequired, filedName);
                return;
            }

            if (!value.IsValidDecimal())
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
                return;
            }

            if (parts.First().Length > precision || (parts.Length > 1 && parts[1].Length > scale))
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
                return;
            }

            // Only a value that passed the digit checks reaches this range test, which reports
            // FieldHasNotAllowedValue.
            if (value.ToDecimal(scale) < minValue || value.ToDecimal(scale) > maxValue)
            {
                errorContainer.AddError(StatusCode.FieldHasNotAllowedValue, filedName);
            }
        }

        public static void ValidateDateTime(this string? value, string filedName, IErrorContainer errorContainer, bool isMandatory = true)
        {
            // There is no early return. A blank mandatory value still adds only FieldIsRequired,
            // because the format check below runs only on non-blank input.
            if (isMandatory && !value.HasValue())
            {
                errorContainer.AddError(StatusCode.FieldIsRequired, filedName);
            }

            if (value.HasValue() && !value.IsValidDateTime())
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
            }
        }

        /// <summary>
        /// The first four checks are exclusive, but the validValues check runs on its own, so one
        /// value can add two errors. A null optional value passes. "" passes only when minLength is
        /// 0; otherwise it is reported as FieldHasInvalidValue rather than too short.
        /// </summary>
        public static void ValidateString(this string value, string filedName, IErrorContainer errorContainer, bool isMandatory = true, int minLength = 0, int maxLength = int.MaxValue, params string[] validValues)
        {
            if (isMandatory && value == null)
            {
                errorContainer.AddError(StatusCode.FieldIsRequired, filedName);
            }
            else if (value == "" && minLength != 0)
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
            }
            else if (value != null && value.Length < minLength)
            {
                errorContainer.AddError(StatusCode.FieldHasTooShortLength, filedName);
            }
            else if (value != null && value.Length > maxLength)
            {
                errorContainer.AddError(StatusCode.FieldHasTooLongLength, filedName);
            }

            // The comparison with validValues is exact and case-sensitive, and an empty list turns
            // it off.
            if (value != null && validValues != null && validValues.Any() && !validValues.Contains(value))
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
            }
        }

        public static void ValidateEnum<TEnum>(this string value, string filedName, IErrorContainer errorContainer)
            where TEnum : struct
        {
            if (!value.HasValue())
            {
                errorContainer.AddError(StatusCode.FieldIsRequired, filedName);
                return;
            }

            if (!value.IsValidEnum<TEnum>())
            {
                errorContainer.AddError(StatusCode.FieldHasInvalidValue, filedName);
            }
        }

        public static void ValidateCollection<T>(this IEnumerable<T>? value, string filedName, IErrorContainer errorContainer)
        {
            if (value == null)
            {
                errorContainer.AddError(StatusCode.FieldIsRequired, filedName);
                return;
            }

            // Count() enumerates the sequence. Null reports FieldIsRequired and an empty sequence
            // reports ListHasNotEnoughItems.
            if (value.Count() == 0)
            {
                errorContainer.AddError(StatusCode.ListHasNotEnoughItems, filedName);
            }
        }

        public static string? ToIso8601(this DateTime? dateTime)
        {
            if (dateTime.HasValue)
            {
                return dateTime.Value.ToIso8601();
            }

            return null;
        }

        public static string ToIso8601(this DateTime dateTime)
        {
            // Converts to UTC before formatting, with seven fractional-second digits and a zzz
            // offset suffix.
            return dateTime.ToUniversalTime().ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffzzz");
        }

        public static string ToPrintTime(this DateTime dateTime)
        {
            // Converts to local time and prints day, month and year separated by dots, then
            // 24-hour time.
            return dateTime.ToLocalTime().ToString("dd.MM.yyyy. HH:mm:ss");
        }
        /// <summary>
        /// Cuts the string into consecutive pieces of maxChunkSize characters, the last possibly
        /// shorter. "abcdefg" with 3 gives "abc", "def", "g", and an empty string yields nothing.
        /// </summary>
        public static IEnumerable<string> Split(this string str, int maxChunkSize)
        {
            for (int i = 0; i < str.Length; i += maxChunkSize)
                yield return str.Substring(i, Math.Min(maxChunkSize, str.Length - i));
        }

        public static string ToQuantity(this decimal value)
        {
            // Whole numbers print without decimals and others with exactly three, using
            // current-culture separators. Under comma grouping and dot decimals, 1234 gives
            // "1,234" and 2.5 gives "2.500".
            if (value == (long)value)
            {
                return value.ToString("#,##0");
            }

            return value.ToString("#,##0.000");
        }

        public static string ToPrice(this decimal value)
        {
            // Always prints two decimals with group separators from the current culture.
            return value.ToString("#,##0.00");
        }

        public static string ToStingCode(this StatusCode statusCode)
        {
            // Pads the numeric value to at least four digits, so 12 becomes "0012"; larger values
            // keep all their digits.
            return ((int)statusCode).ToString().PadLeft(4, '0');
        }

        public static string ToStingCode(this ManufacturerStatusCode statusCode)
        {
            return ((int)statusCode).ToString().PadLeft(4, '0');
        }

        /// <summary>
        /// Serializes with camelCase property names and leaves out null members. A null input
        /// returns null rather than the text "null".
        /// </summary>
        public static string? ToJson<T>(this T data)
        {
            if (data == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(
                data,
                new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                });
        }

        /// <summary>
        /// Left-pads with zero bytes up to totalLength, then appends the ASCII bytes, so "AB" with
        /// 5 gives 00 00 00 41 42. A longer value gets no padding and is not cut, so the array
        /// exceeds totalLength.
        /// </summary>
        public static byte[] ToByteArray(this string? value, int totalLength)
        {
            var result = new List<byte>();

            for (var i = 0; i < totalLength - (value?.Length ?? 0); i++)
            {
                result.Add(0x00);
            }

            if (!string.IsNullOrEmpty(value))
            {

                result.AddRange(Encoding.ASCII.GetBytes(value));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Copies from the stream's current position to its end in 16 KB chunks. The position is
        /// not reset first.
        /// </summary>
        public static byte[] ReadFully(this Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Resolves both the host and this machine's own name. Returns true if any host address is
        /// loopback or equals a local address; resolution errors are swallowed and give false.
        /// </summary>
        public static bool IsLocalIpAddress(this string host)
        {
            try
            { // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // test if any host IP equals to any local IP or to localhost
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
