/*
 * Drives the secure element services directly, without the web host, against a virtual smart card
 * whose settings and state live in a per-test temporary folder. The constructor creates that
 * folder and points ALDEVIA_VCARD_HOME at it before building the service provider, and Dispose
 * deletes it, so each test starts from a fresh card. The variable is process-wide, so the assembly
 * runs its tests one at a time. Tests change the card through settings.json, resolve services
 * through Get, and sign through Sign, which fails the test on any reported error.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.SecureElement;
using AldeVia.SecureElement.Models;
using Microsoft.Extensions.DependencyInjection;
using PCSC.Virtual;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeVia.SecureElement.Tests
{
    public class SecureElementTests : IDisposable
    {
        /// <summary>
        /// A new folder name per test instance, since xUnit builds the class once for each test;
        /// the card's settings, counters and audit state for that test all live here.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "aldevia-vcard-" + Guid.NewGuid().ToString("N"));
        private ServiceProvider _provider;

        public SecureElementTests()
        {
            Directory.CreateDirectory(_home);
            // Set before Start, so every service built afterwards finds the card in this folder;
            // tests running in parallel would overwrite each other's value.
            Environment.SetEnvironmentVariable("ALDEVIA_VCARD_HOME", _home);
            _provider = Start();
        }

        public void Dispose()
        {
            _provider.Dispose();
            Directory.Delete(_home, true);
        }

        // The services as Startup registers them; a new provider is a restart of the service.
        private static ServiceProvider Start()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddMemoryCache();
            services.AddScoped<SESignInvoiceService>();
            services.AddScoped<SEVerifyPinService>();
            services.AddScoped<SEExportCertificateService>();
            services.AddScoped<SEApiVersionService>();
            services.AddScoped<SEAmountStatusService>();
            services.AddScoped<SEForwardDirectiveService>();
            services.AddScoped<SEAuditService>();
            services.AddScoped<SEExportPublicKeyService>();
            services.AddScoped<SEVerifyCardService>();
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// Each call opens a new scope, so scoped services are not shared between calls; a test
        /// that needs one instance across several calls keeps the returned service, as the PIN test
        /// does.
        /// </summary>
        private T Get<T>() where T : notnull => _provider.CreateScope().ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// Overwrites the card's settings.json as a whole; keys left out take the card's defaults,
        /// so "{}" gives a present, valid card in a present reader.
        /// </summary>
        private void Card(string settingsJson) => File.WriteAllText(Path.Combine(_home, "settings.json"), settingsJson);

        /// <summary>
        /// The tax item is amount / 6, the 20% share inside a gross amount: 120 gives 20, because
        /// the net 100 × 0.20 = 20.
        /// </summary>
        private static InvoiceRequest Invoice(decimal amount, TransactionType transactionType = TransactionType.Sale) => new InvoiceRequest
        {
            BuyerId = "10:123456789",
            InvoiceType = InvoiceType.Normal,
            TransactionType = transactionType,
            InvoiceResponse = new InvoiceResponse
            {
                SdcDateTime = new DateTime(2026, 12, 18, 10, 0, 0, DateTimeKind.Utc),
                Tin = "109876543",
                TotalAmount = amount,
                TaxItems = new List<InvoiceResponseTaxItem> { new() { Label = "Ђ", Rate = 20, Amount = amount / 6, CategoryType = (int)TaxCategoryType.Tax } }
            }
        };

        /// <summary>
        /// SignInvoice writes the counters, signature and encrypted data into the request's own
        /// InvoiceResponse, which is why that object is returned after the call; the default PIN is
        /// the one the card accepts.
        /// </summary>
        private async Task<InvoiceResponse> Sign(InvoiceRequest invoice, int pin = 1234)
        {
            var errors = new ServiceResponse<bool>();
            await Get<SESignInvoiceService>().SignInvoice(new SignInvoiceRequest { InvoiceRequest = invoice, Pin = pin }, errors);
            Assert.True(errors.Success, errors.ToString());
            return invoice.InvoiceResponse;
        }

        [Fact]
        public async Task CertificateData_GivesTheCardsUidTinAndTaxCoreUrl()
        {
            Card("{\"Uid\":\"TST12345\",\"Tin\":\"101010101\",\"ApiUrl\":\"http://127.0.0.1:7301/\",\"BusinessName\":\"Pekara Zora, d.o.o.\"}");

            var response = await Get<SEExportCertificateService>().GetCertificateData();

            Assert.True(response.Success);
            Assert.Equal("TST12345", response.Data.UID);
            Assert.Equal("Pekara Zora, d.o.o.", response.Data.BusinessName);
            Assert.Equal("101010101", response.Data.Tin);
            Assert.Equal("http://127.0.0.1:7301/", response.Data.ApiUrl);
            Assert.True(response.Data.ExpirationDate > DateTime.UtcNow);
        }

        [Fact]
        public async Task PublicKey_IsTheCertificatesKey()
        {
            var certificate = (await Get<SEExportCertificateService>().GetCertificate()).Data;
            var publicKey = (await Get<SEExportPublicKeyService>().Get()).Data;

            var parameters = certificate.GetRSAPublicKey().ExportParameters(false);
            // The exported key is the certificate's RSA modulus bytes followed directly by the
            // exponent bytes, with nothing between them.
            Assert.Equal(parameters.Modulus.Concat(parameters.Exponent), publicKey);
        }

        [Fact]
        public async Task ApiVersion_IsReadFromTheCard()
        {
            Assert.Equal("3.2.1", (await Get<SEApiVersionService>().GetVersion()).Data);
        }

        [Fact]
        public async Task Pin_RightWrongAndLockedAfterThreeWrongTries()
        {
            var pinService = Get<SEVerifyPinService>();

            // The card counts wrong tries: after a correct PIN, the third wrong one already
            // answers CardIsLocked, and from then on even the right PIN does.
            Assert.Equal(StatusCode.PinIsCorrect, (await pinService.VerifyPin(1234)).Data);
            Assert.Equal(StatusCode.PinIsIncorrect, (await pinService.VerifyPin(4321)).Data);
            Assert.Equal(StatusCode.PinIsIncorrect, (await pinService.VerifyPin(4321)).Data);
            Assert.Equal(StatusCode.CardIsLocked, (await pinService.VerifyPin(4321)).Data);
            Assert.Equal(StatusCode.CardIsLocked, (await pinService.VerifyPin(1234)).Data);
        }

        [Fact]
        public async Task SignInvoice_CountersRiseAcrossARestartAndTheSignatureVerifies()
        {
            var first = await Sign(Invoice(120m));
            // Disposing the provider and building a new one is a restart of the service; the
            // counters live in the card state in the folder, so they carry on instead of starting
            // again at 1.
            _provider.Dispose();
            _provider = Start();
            var refund = await Sign(Invoice(60m, TransactionType.Refund));
            var second = await Sign(Invoice(240m));

            // A refund has its own type counter starting at 1, while the total counter rises
            // across all types: sale (1,1), refund (1,2), sale (2,3).
            Assert.Equal((1, 1), (first.TransactionTypeCounter, first.TotalCounter));
            Assert.Equal((1, 2), (refund.TransactionTypeCounter, refund.TotalCounter));
            Assert.Equal((2, 3), (second.TransactionTypeCounter, second.TotalCounter));

            // signed: date, TIN, buyer, types, amount, both counters and the encrypted internal data
            var signed = new List<byte>();
            // Unix milliseconds as 8 bytes; BitConverter writes them little-endian on the usual
            // platforms, so Reverse makes them big-endian.
            signed.AddRange(BitConverter.GetBytes((ulong)new DateTimeOffset(second.SdcDateTime).ToUnixTimeMilliseconds()).Reverse());
            signed.AddRange("109876543".ToByteArray(20));
            signed.AddRange("10:123456789".ToByteArray(20));
            // Two zero bytes for the invoice type and transaction type of this normal sale.
            signed.AddRange(new byte[] { 0, 0 });
            // The amount scaled by 10000, as 7 big-endian bytes: 240 becomes 2_400_000, and
            // Skip(1) drops the top byte of the eight.
            signed.AddRange(BitConverter.GetBytes(2_400_000UL).Reverse().Skip(1));
            // The second sale's counters, type counter 2 then total counter 3, each as a 4-byte
            // big-endian integer.
            signed.AddRange(new byte[] { 0, 0, 0, 2, 0, 0, 0, 3 });
            signed.AddRange(second.EncryptedInternalDataByteArray);
            var certificate = (await Get<SEExportCertificateService>().GetCertificate()).Data;
            // The card signs with its certificate's RSA key, using SHA-256 and PKCS#1 v1.5
            // padding; Signature holds the Base64 of the same bytes.
            Assert.True(certificate.GetRSAPublicKey().VerifyData(signed.ToArray(), second.SignatureByteArray, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal(Convert.ToBase64String(second.SignatureByteArray), second.Signature);
        }

        [Fact]
        public async Task SignInvoice_WrongPinIsReportedAndNothingIsCounted()
        {
            var errors = new ServiceResponse<bool>();
            var invoice = Invoice(100m);

            await Get<SESignInvoiceService>().SignInvoice(new SignInvoiceRequest { InvoiceRequest = invoice, Pin = 1111 }, errors);

            // A wrong PIN is reported as "2100" in the error's model state rather than thrown, and
            // the invoice is left unsigned.
            Assert.Equal(new[] { "2100" }, errors.Error.ModelState.Single().Errors);
            Assert.Null(invoice.InvoiceResponse.Signature);
            // The next good signing still gets total counter 1, so the refused call consumed no
            // counter.
            Assert.Equal(1, (await Sign(Invoice(100m))).TotalCounter);
        }

        [Fact]
        public async Task AuditCycle_SumsSalesThenProofOfAuditClearsThem()
        {
            await Sign(Invoice(100m));
            await Sign(Invoice(25.5m, TransactionType.Refund));
            // Refunds add to the audit sum as well: 100 + 25.5 = 125.5, times 10000 is 1_255_000.
            Assert.Equal(1_255_000UL, (await Get<SEAmountStatusService>().IsAudtRequired()).Data.Sum);

            var audit = Get<SEAuditService>();
            var start = await audit.Start();
            Assert.Equal(1_255_000UL, start.Data.Sum);

            // The first 35 bytes of the audit request payload form the header; End takes that
            // header followed by a 256-byte signature.
            var header = Convert.FromBase64String(start.Data.AuditRequestPayload).Take(35).ToArray();
            var forged = Convert.ToBase64String(header.Concat(new byte[256]).ToArray());
            // A signature of all zeros is refused with "2220".
            Assert.Equal(new[] { "2220" }, (await audit.End(forged)).Error.ModelState.Single().Errors);

            // The accepted proof is a SHA-256, PKCS#1 v1.5 signature, made with the key
            // VirtualCard.LoadPrivateKey returns, over ASCII "POA" followed by the header.
            var signature = VirtualCard.LoadPrivateKey().SignData(Encoding.ASCII.GetBytes("POA").Concat(header).ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Assert.True((await audit.End(Convert.ToBase64String(header.Concat(signature).ToArray()))).Data);
            // A successful End resets the sum to zero.
            Assert.Equal(0UL, (await Get<SEAmountStatusService>().IsAudtRequired()).Data.Sum);
        }

        [Fact]
        public async Task ForwardDirective_SetsTheLimitAndTellsWhenThreeQuartersAreUsed()
        {
            await Sign(Invoice(80m));
            // A limit directive is byte 0x01 followed by the amount in 7 big-endian bytes;
            // 1_000_000 is 100.00 at the ×10000 scale.
            var setLimit = new byte[] { 0x01 }.Concat(BitConverter.GetBytes(1_000_000UL).Reverse().Skip(1)).ToArray();
            var forward = Get<SEForwardDirectiveService>();

            // Forward's Data says whether three quarters of the limit are used: the 80.00 sale
            // gives 800_000, above 750_000, so true; with a limit of 9_000_000 the mark is
            // 6_750_000, so false.
            Assert.True((await forward.Forward(Convert.ToBase64String(setLimit))).Data);
            Assert.Equal(1_000_000UL, (await Get<SEAmountStatusService>().IsAudtRequired()).Data.Limit);
            Assert.False((await forward.Forward(Convert.ToBase64String(new byte[] { 0x01 }.Concat(BitConverter.GetBytes(9_000_000UL).Reverse().Skip(1)).ToArray()))).Data);
            // An unknown directive byte fails the call itself, not just its Data.
            Assert.False((await forward.Forward(Convert.ToBase64String(new byte[] { 0x7F }))).Success);
        }

        [Theory]
        [InlineData("{}", MessageType.PinRequired)]
        [InlineData("{\"ReaderPresent\":false}", MessageType.NoReaderFound)]
        [InlineData("{\"CardPresent\":false}", MessageType.NoCardFound)]
        [InlineData("{\"CardValid\":false}", MessageType.CardIsInvalid)]
        public async Task VerifyCard_TellsTheReaderAndCardState(string settings, MessageType expected)
        {
            Card(settings);

            var response = await Get<SEVerifyCardService>().Verify();

            Assert.Equal(expected, response.MessageType);
            // A reader name comes back only when both reader and card are present, even if the
            // card is invalid; with no reader or no card it stays empty.
            Assert.Equal(expected is MessageType.PinRequired or MessageType.CardIsInvalid, response.ReaderName.HasValue());
        }

        [Fact]
        public async Task VerifyCard_AFullAuditStorageLocksTheCard()
        {
            await Sign(Invoice(100m));
            // A limit of 1, far below the 1_000_000 already signed, fills the audit storage.
            await Get<SEForwardDirectiveService>().Forward(Convert.ToBase64String(new byte[] { 0x01, 0, 0, 0, 0, 0, 0, 1 }));

            Assert.Equal(MessageType.AuditStorageFull, (await Get<SEVerifyCardService>().Verify()).MessageType);
            var errors = new ServiceResponse<bool>();
            await Get<SESignInvoiceService>().SignInvoice(new SignInvoiceRequest { InvoiceRequest = Invoice(1m), Pin = 1234 }, errors);
            // With the storage full the card also refuses further signing, with "2210".
            Assert.Equal(new[] { "2210" }, errors.Error.ModelState.Single().Errors);
        }

        [Theory]
        [InlineData("{\"ReaderPresent\":false}", "5005")]
        [InlineData("{\"CardPresent\":false}", "1300")]
        [InlineData("{\"CardValid\":false}", "5006")]
        public async Task CardServices_GiveTheReaderOrCardCode(string settings, string code)
        {
            Card(settings);

            // Each of the three services maps the same reader or card failure to the same code,
            // whatever its own operation.
            Assert.Equal(new[] { code }, (await Get<SEExportCertificateService>().GetCertificateData()).Error.ModelState.Single().Errors);
            Assert.Equal(new[] { code }, (await Get<SEVerifyPinService>().VerifyPin(1234)).Error.ModelState.Single().Errors);
            Assert.Equal(new[] { code }, (await Get<SEForwardDirectiveService>().Forward("fw==")).Error.ModelState.Single().Errors);
        }
    }
}
