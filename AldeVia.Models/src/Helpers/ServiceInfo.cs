/*
 * Constant names, descriptions and executable file names for two services. The first signs fiscal
 * receipts and communicates with the tax administration; the second handles authentication to Tax
 * Core.
 */
namespace AldeVia.Models.Helpers
{
    public static class ServiceInfo
    {
        public const string NAME = "Lanvovio LPFR Api";
        public const string DESCRIPTION = "Ovaj servis služi za potpisivanje fiskalnih računa i komunikaciju sa poreskom upravom Srbije.";
        public const string EXE = "AldeVia.API.exe";

        public const string NAME_TOKEN = "Lanvovio LPFR Auth";
        public const string DESCRIPTION_TOKEN = "Ovaj servis služi za autentifikaciju na sistem Tax Core.";
        public const string EXE_TOKEN = "AldeVia.API.AUTH.exe";
    }
}
