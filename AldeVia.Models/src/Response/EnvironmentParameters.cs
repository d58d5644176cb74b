/*
 * Describes an environment: organization, address, server time zone, endpoints, logo, NTP server
 * and supported languages. ToString serializes it through ToJson, so names are camelCased and null
 * properties are left out.
 */
using AldeVia.Models.Helpers;

namespace AldeVia.Models.Response
{
    public class EnvironmentParameters
    {
        public string OrganizationName { get; set; }
        public string ServerTimeZone { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public Endpoints Endpoints { get; set; }
        public string EnvironmentName { get; set; }
        public string Logo { get; set; }
        public string NtpServer { get; set; }
        public List<string> supportedLanguages { get; set; }
        public override string ToString() => this.ToJson();
    }
}
