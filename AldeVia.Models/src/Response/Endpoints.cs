/*
 * Holds four endpoint strings; EnvironmentParameters carries them as its Endpoints property.
 */
namespace AldeVia.Models.Response
{
    public class Endpoints
    {
        public string TaxpayerAdminPortal { get; set; }
        public string TaxCoreApi { get; set; }
        public string Vsdc { get; set; }
        public string Root { get; set; }
    }
}
