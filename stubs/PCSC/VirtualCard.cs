// Stand-in virtual TaxCore secure element (reader, settings and persistent card state),
// used on machines without a smart-card reader.
using PCSC.Exceptions;
using System;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace PCSC.Virtual
{
    public static class VirtualCard
    {
        internal const string ReaderName = "AldeVia Virtual TaxCore Reader 0";
        internal static readonly object Sync = new object();
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true };

        public static string Home
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("ALDEVIA_VCARD_HOME");
                return string.IsNullOrWhiteSpace(home) ? Path.Combine(AppContext.BaseDirectory, "VirtualCard") : home;
            }
        }

        public static RSA LoadPrivateKey()
        {
            var state = LoadState(LoadSettings());
            var rsa = CreateRsa();
            rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(state.PrivateKey), out _);
            return rsa;
        }

        internal static CardSettings LoadSettings()
        {
            lock (Sync)
            {
                var settings = Read<CardSettings>("settings.json");
                if (settings == null) Write("settings.json", settings = new CardSettings());
                return settings;
            }
        }

        internal static CardState LoadState(CardSettings settings)
        {
            lock (Sync)
            {
                var state = Read<CardState>("state.json") ?? new CardState();
                var madeFor = string.Join("|", settings.Uid, settings.Tin, settings.ApiUrl, settings.BusinessName,
                    settings.LocationName, settings.City, settings.Address, settings.District, settings.Country);
                // Unlike a real secure element, whose key and authority-issued certificate do not
                // change, a new 2048-bit key and a self-signed certificate are made whenever the
                // stored pair is missing or any of the nine settings joined into madeFor differs,
                // for example after the business name in settings.json is edited.
                if (state.PrivateKey == null || state.Certificate == null || state.MadeFor != madeFor)
                {
                    using var rsa = CreateRsa();
                    rsa.KeySize = 2048;
                    state.PrivateKey = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey());
                    state.Certificate = Convert.ToBase64String(CreateCertificate(rsa, settings));
                    state.MadeFor = madeFor;
                    SaveState(state);
                }
                return state;
            }
        }

        internal static void SaveState(CardState state)
        {
            lock (Sync) Write("state.json", state);
        }

        internal static CardConnection Connect()
        {
            if (!LoadSettings().CardPresent) throw new RemovedCardException();
            return new CardConnection();
        }

        internal static byte[] Transmit(CardConnection connection, byte[] apdu)
        {
            lock (Sync)
            {
                var settings = LoadSettings();
                if (!settings.ReaderPresent) throw new PCSCException("The smart card reader is no longer available.");
                if (!settings.CardPresent) throw new RemovedCardException();
                var state = LoadState(settings);
                using var rsa = CreateRsa();
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(state.PrivateKey), out _);
                return new VirtualApplet(connection, settings, state, rsa).Process(apdu);
            }
        }

        /// <summary>
        /// Windows' CryptoAPI provider there: it also works under Wine, whose CNG lacks RSA key properties.
        /// </summary>
        private static RSA CreateRsa() => OperatingSystem.IsWindows() ? new RSACryptoServiceProvider() : RSA.Create();

        private static byte[] CreateCertificate(RSA rsa, CardSettings s)
        {
            // A value with ',' or '=' is quoted in the subject, as a business name may be; the rest are left out.
            static string Clean(string value) => new string((value ?? "").Where(c => !"+;\"<>#\r\n".Contains(c)).ToArray()).Trim();
            var name = new X500DistinguishedNameBuilder();
            name.AddCountryOrRegion(Clean(s.Country));
            name.AddStateOrProvinceName(Clean(s.District));
            name.AddLocalityName(Clean(s.City));
            name.Add("2.5.4.9", Clean(s.Address));
            name.AddOrganizationName(Clean(s.BusinessName));
            name.AddOrganizationalUnitName(Clean(s.LocationName));
            name.Add("2.5.4.5", Clean(s.Uid), UniversalTagNumber.PrintableString);
            name.AddCommonName(Clean(s.BusinessName) + "-" + Clean(s.LocationName));
            var request = new CertificateRequest(name.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.4.1.99999.1.1.1.1") }, false));
            request.CertificateExtensions.Add(new X509Extension("1.3.6.1.4.1.99999.1.1.5", Encoding.ASCII.GetBytes(s.ApiUrl ?? ""), false));
            request.CertificateExtensions.Add(new X509Extension("1.3.6.1.4.1.99999.1.1.6", Encoding.ASCII.GetBytes(s.Tin ?? ""), false));
            using var certificate = request.Create(request.SubjectName, X509SignatureGenerator.CreateForRSA(rsa, RSASignaturePadding.Pkcs1),
                DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2), RandomNumberGenerator.GetBytes(8));
            return certificate.RawData;
        }

        private static T Read<T>(string file) where T : class
        {
            var path = Path.Combine(Home, file);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) : null;
                }
                catch (IOException) when (attempt < 10)
                {
                    Thread.Sleep(20); // another process may be replacing the file
                }
            }
        }

        private static void Write<T>(string file, T value)
        {
            Directory.CreateDirectory(Home);
            var path = Path.Combine(Home, file);
            var temp = $"{path}.{Environment.ProcessId}.tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(value, Json));
            File.Move(temp, path, true);
        }
    }

    internal sealed class CardSettings
    {
        public bool ReaderPresent { get; set; } = true;
        public bool CardPresent { get; set; } = true;
        public bool CardValid { get; set; } = true;
        public string Pin { get; set; } = "1234";
        public string Uid { get; set; } = "AV3D9K2M";
        public string Tin { get; set; } = "109876543";
        public string ApiUrl { get; set; } = "http://127.0.0.1:7300/";
        public string BusinessName { get; set; } = "AldeVia Test d.o.o.";
        public string LocationName { get; set; } = "Prodavnica 1";
        public string City { get; set; } = "Beograd";
        public string Address { get; set; } = "Knez Mihailova 1";
        public string District { get; set; } = "Beograd";
        public string Country { get; set; } = "RS";
    }

    internal sealed class CardState
    {
        public string PrivateKey { get; set; }
        public string Certificate { get; set; }
        public string MadeFor { get; set; }
        public uint SaleCounter { get; set; }
        public uint RefundCounter { get; set; }
        public uint TotalCounter { get; set; }
        public ulong Sum { get; set; }
        public ulong Limit { get; set; } = 50_000_000_000;
        public int PinTriesLeft { get; set; } = 3;
        public string LastArpHeader { get; set; }
    }

    internal sealed class CardConnection
    {
        public bool Selected { get; set; }
        public bool PinVerified { get; set; }
    }
}
