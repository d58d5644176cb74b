// Stand-in for the tax authority's TaxCore server (state per UID, commands, audit checks), used for local runs and tests.
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using PCSC.Virtual;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace TaxCoreStandIn
{
    internal sealed class UidState
    {
        public List<Command> Pending { get; } = new();
        public HashSet<string> InitializationIds { get; } = new();
        public int AuditPackagesReceived { get; set; }
        public JToken? LastAuditData { get; set; }
        public List<object> ProofsIssued { get; } = new();
    }

    internal sealed class TaxCoreServer
    {
        private const int ArpHeaderLength = 35, SignatureLength = 256;

        private readonly ConcurrentDictionary<string, (string Uid, DateTime ExpiresAt)> _tokens = new();
        /// <summary>
        /// Tokens and per-UID state live only in memory, so a restart forgets them.
        /// </summary>
        private readonly ConcurrentDictionary<string, UidState> _states = new();
        private readonly TaxRateGroup _current = new()
        {
            GroupId = 1,
            ValidFrom = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            TaxCategories =
            [
                Category(1, "ECAL", TaxCategoryType.Tax, ("Ђ", 20m), ("Е", 10m)),
                Category(2, "N-TAX", TaxCategoryType.Tax, ("Г", 0m)),
                Category(3, "PBL", TaxCategoryType.Total, ("А", 0.1m)),
            ]
        };

        public string EncryptionCertificate { get; }

        public TaxCoreServer()
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=TaxCore Stand-in Encryption, O=TaxCore Stand-in, C=RS", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            EncryptionCertificate = Convert.ToBase64String(certificate.RawData);
        }

        private static TaxCategory Category(int orderId, string name, TaxCategoryType type, params (string Label, decimal Rate)[] rates) =>
            new() { OrderId = orderId, Name = name, CategoryType = type, TaxRates = rates.Select(r => new TaxRate { Label = r.Label, Rate = r.Rate }).ToList() };

        private static IResult Bad(string message) => Results.Text(message, statusCode: StatusCodes.Status400BadRequest);

        private UidState StateOf(string uid) => _states.GetOrAdd(uid, _ => new UidState());

        public string? UidOf(string? token) => token != null && _tokens.TryGetValue(token, out var t) && t.ExpiresAt > DateTime.UtcNow ? t.Uid : null;

        public IResult Token(string? uid)
        {
            if (string.IsNullOrWhiteSpace(uid))
            {
                return Bad("uid is required");
            }
            var answer = new TokenResponse { Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)), ExpiresAt = DateTime.UtcNow.AddHours(8) };
            _tokens[answer.Token] = (uid, answer.ExpiresAt);
            return Json.Ok(answer);
        }

        public TaxRatesResponse TaxRates() => new() { CurrentTaxRates = _current, AllTaxRates = [_current] };

        public List<Command> InitializationCommands(string uid, string ownUrl)
        {
            var environment = new EnvironmentParameters
            {
                OrganizationName = "Poreska uprava (TaxCore stand-in)",
                ServerTimeZone = "Central Europe Standard Time",
                Street = "Save Maškovića 3-5",
                City = "Beograd",
                Country = "RS",
                Endpoints = new Endpoints { TaxpayerAdminPortal = ownUrl + "/", TaxCoreApi = ownUrl + "/", Vsdc = ownUrl + "/", Root = ownUrl + "/" },
                EnvironmentName = "Stand-in",
                NtpServer = new Uri(ownUrl).Host,
                supportedLanguages = ["sr-Cyrl-RS", "sr-Latn-RS", "en-US"]
            };
            var commands = new List<Command>
            {
                new() { Type = CommandsType.SetTaxRates, Payload = Json.Write(_current) },
                new() { Type = CommandsType.SetVerificationUrl, Payload = ownUrl + "/v/?vl=" },
                new() { Type = CommandsType.SetTimeServerUrl, Payload = ownUrl + "/time" },
                new() { Type = CommandsType.SetTaxCoreConfiguration, Payload = Json.Write(environment) },
            };
            var state = StateOf(uid);
            lock (state)
            {
                // A new fetch replaces the initialization commands of an earlier one that were not reported yet.
                state.Pending.RemoveAll(c => state.InitializationIds.Contains(c.CommandId));
                state.InitializationIds.Clear();
                Add(state, uid, commands);
                state.InitializationIds.UnionWith(commands.Select(c => c.CommandId));
            }
            return commands;
        }

        public List<Command> Queue(string uid, List<Command>? commands)
        {
            var state = StateOf(uid);
            lock (state)
            {
                Add(state, uid, commands ?? []);
            }
            return commands ?? [];
        }

        private static void Add(UidState state, string uid, List<Command> commands)
        {
            foreach (var command in commands)
            {
                command.CommandId = string.IsNullOrWhiteSpace(command.CommandId) ? Guid.NewGuid().ToString() : command.CommandId;
                command.Uid = string.IsNullOrWhiteSpace(command.Uid) ? uid : command.Uid;
            }
            state.Pending.AddRange(commands);
        }

        public List<Command> Pending(string uid)
        {
            var state = StateOf(uid);
            lock (state)
            {
                return state.Pending.ToList();
            }
        }

        public IResult Processed(string uid, List<CommandExecutionResult>? results)
        {
            var done = (results ?? []).Where(r => r.Success && r.CommandId != null).Select(r => r.CommandId).ToHashSet();
            var state = StateOf(uid);
            lock (state)
            {
                state.Pending.RemoveAll(c => done.Contains(c.CommandId));
            }
            return Results.Ok();
        }

        public IResult Audit(string uid, JObject? package)
        {
            JObject auditData;
            try
            {
                var key = Convert.FromBase64String((string?)package?["key"] ?? "");
                var iv = Convert.FromBase64String((string?)package?["iv"] ?? "");
                var payload = Convert.FromBase64String((string?)package?["payload"] ?? "");
                // Audit packages are decrypted with the virtual card's private key, read from the
                // local VirtualCard files, rather than with the key behind EncryptionCertificate,
                // whose private part is not kept; the real server decrypts with its own key.
                using var rsa = VirtualCard.LoadPrivateKey();
                using var aes = Aes.Create();
                aes.Key = rsa.Decrypt(key, RSAEncryptionPadding.Pkcs1);
                if (aes.Key.Length != 32)
                {
                    throw new CryptographicException("The key is not an AES-256 key.");
                }
                var text = Encoding.UTF8.GetString(aes.DecryptCbc(payload, rsa.Decrypt(iv, RSAEncryptionPadding.Pkcs1), PaddingMode.PKCS7));
                auditData = JObject.Parse(text.TrimStart('\uFEFF'));
                if (auditData["request"] is not JObject || auditData["result"] is not JObject)
                {
                    throw new FormatException("The audit data has no request and result.");
                }
            }
            catch (Exception ex)
            {
                return Bad($"The audit package does not decrypt or parse: {ex.Message}");
            }

            var state = StateOf(uid);
            lock (state)
            {
                state.AuditPackagesReceived++;
                state.LastAuditData = auditData;
                return Json.Ok(new AuditDataStatus { Status = 4, Commands = state.Pending.ToList() });
            }
        }

        public IResult AuditProof(string uid, ProofOfAuditRequest? request)
        {
            byte[] arp;
            try
            {
                arp = Convert.FromBase64String(request?.AuditRequestPayload ?? "");
            }
            catch (FormatException)
            {
                return Bad("auditRequestPayload is not base64.");
            }
            if (arp.Length != ArpHeaderLength + SignatureLength)
            {
                return Bad($"auditRequestPayload must be {ArpHeaderLength + SignatureLength} bytes.");
            }

            var header = arp[..ArpHeaderLength];
            using var rsa = VirtualCard.LoadPrivateKey();
            if (!rsa.VerifyData(header, arp[ArpHeaderLength..], HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
            {
                return Bad("The audit request signature does not verify with the card's public key.");
            }
            if (Encoding.ASCII.GetString(header, 0, 8).TrimEnd('\0') != uid)
            {
                return Bad("The audit request belongs to another UID.");
            }

            // The proof is signed with the card's own private key over "POA" plus the header,
            // which the virtual applet's EndAudit checks with the same key; real proofs are signed
            // by the tax authority.
            var proof = Convert.ToBase64String([.. header, .. rsa.SignData([.. "POA"u8, .. header], HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)]);
            var state = StateOf(uid);
            lock (state)
            {
                state.ProofsIssued.Add(new { issuedAt = DateTime.UtcNow, sum = request!.Sum, limit = request.Limit, proofOfAudit = proof });
            }
            return Json.Ok(new { proofOfAudit = proof });
        }

        public object State(string uid)
        {
            var state = StateOf(uid);
            lock (state)
            {
                return new
                {
                    uid,
                    pendingCommands = state.Pending.ToList(),
                    auditPackagesReceived = state.AuditPackagesReceived,
                    lastAuditData = state.LastAuditData,
                    proofsIssued = state.ProofsIssued.ToList()
                };
            }
        }
    }
}
