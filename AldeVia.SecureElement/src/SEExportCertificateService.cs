/*
 * Reads the X.509 certificate stored on the secure element and pulls the business, location and
 * address details out of its subject. Both the certificate and the parsed data are cached in
 * IMemoryCache, with no expiry set here. GetCertificateData relies on GetCertificate, which talks
 * to the card only on a cache miss. The subject is split into key/value pairs, and two extension
 * values are found through OIDs derived from an enhanced key usage. Errors from either step come
 * back on the ServiceResponse, and nothing is cached on failure, so the next call tries the card
 * again.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.SecureElement.Models;
using PCSC.Iso7816;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEExportCertificateService : SEBaseService
    {
        /// <summary>
        /// The parsed data and the certificate use two separate cache entries, so each can be
        /// present without the other.
        /// </summary>
        private const CacheKey _cacheKeyCertificate = CacheKey.CertificateData;
        private const CacheKey _cacheKeyX509Cetificate = CacheKey.X509Certificate;

        private readonly IMemoryCache _memoryCacheService;

        public SEExportCertificateService(ILogger<SEExportCertificateService> logger,
            IMemoryCache memoryCache)
            : base(logger)
        {
            _memoryCacheService = memoryCache;
        }

        public async Task<ServiceResponse<CertificateData>> GetCertificateData()
        {
            var response = new ServiceResponse<CertificateData>();

            CertificateData certificateData;
            // On a cache hit the stored data is returned without touching the card.
            if (!_memoryCacheService.TryGetValue<CertificateData>(_cacheKeyCertificate, out certificateData))
            {
                try
                {
                    var certificateResponse = await GetCertificate();
                    if (certificateResponse.Success)
                    {
                        X509Certificate2 cert = certificateResponse.Data;
                        // a comma inside a quoted value, such as a business name, does not end the part
                        var subjectParts = Regex.Split(cert.Subject, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(x =>
                        {
                            // The split happens at the first '=' only, so values that contain '='
                            // stay whole. A part without '=' makes ElementAt(1) throw.
                            // subjectParts is a lazy query, so this parsing reruns for each lookup
                            // below, inside the try.
                            var vals = x.Trim().Split('=', 2);
                            return new Tuple<string, string>(vals.ElementAt(0), vals.ElementAt(1));
                        });


                        certificateData = new CertificateData
                        {
                            SubjectName = GetSubjectPartValue(subjectParts, "CN"),
                            BusinessName = GetSubjectPartValue(subjectParts, "O"),
                            LocationName = GetSubjectPartValue(subjectParts, "OU"),
                            City = GetSubjectPartValue(subjectParts, "L"),
                            Address = GetSubjectPartValue(subjectParts, "STREET"),
                            District = GetSubjectPartValue(subjectParts, "S"),
                            UID = GetSubjectPartValue(subjectParts, "SERIALNUMBER"),
                            State = GetSubjectPartValue(subjectParts, "S"),
                            Country = GetSubjectPartValue(subjectParts, "C"),
                            ExpirationDate = cert.GetExpirationDateString().ToUniversalDateTime().Value
                        };

                        // Until the enhanced key usage extension has been read, these hold no
                        // derived OID. Extensions that come before it in the list are therefore
                        // not matched.
                        var apiUrlOid = "";
                        var tinOid = "";
                        foreach (var extension in cert.Extensions)
                        {
                            if (extension is X509EnhancedKeyUsageExtension)
                            {
                                var enumerator = ((X509EnhancedKeyUsageExtension)extension).EnhancedKeyUsages.GetEnumerator();

                                while (enumerator.MoveNext())
                                {
                                    var oidGroups = enumerator.Current.Value.Split('.').ToList();
                                    // Only a usage OID with exactly 11 arcs is used. Its last two
                                    // arcs are replaced by 5 and 6, so 1.2.3.4.5.6.7.8.9.10.11
                                    // gives 1.2.3.4.5.6.7.8.9.5 and 1.2.3.4.5.6.7.8.9.6. If
                                    // several usages qualify, the last one wins.
                                    if (oidGroups.Count == 11)
                                    {
                                        oidGroups.RemoveAt(oidGroups.Count - 1);
                                        oidGroups.RemoveAt(oidGroups.Count - 1);

                                        apiUrlOid = string.Join(".", oidGroups) + ".5";
                                        tinOid = string.Join(".", oidGroups) + ".6";
                                    }
                                }
                            }
                            else if (extension.Oid.Value == apiUrlOid)
                            {
                                // The extension's raw bytes are read as ASCII text with no further
                                // decoding.
                                certificateData.ApiUrl = System.Text.Encoding.ASCII.GetString(extension.RawData);
                            }
                            else if (extension.Oid.Value == tinOid)
                            {
                                certificateData.Tin = System.Text.Encoding.ASCII.GetString(extension.RawData);
                            }
                        }

                        // The data is cached without expiry, and only after the whole parse
                        // succeeded.
                        _memoryCacheService.Set<CertificateData>(_cacheKeyCertificate, certificateData);
                    }
                    else
                    {
                        response.Error = certificateResponse.Error;
                    }
                }
                catch (Exception ex)
                {
                    var message = "Error getting certificate data from SE";
                    _logger.LogError(ex, message);
                    response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
                }
            }

            // This is assigned on every path. It may be null, or partly filled if an exception
            // came after the initializer, whenever an error was added.
            response.Data = certificateData;

            return response;
        }

        private string GetSubjectPartValue(IEnumerable<Tuple<string, string>> subjectParts, string partName)
        {
            // Keys match case-insensitively. SingleOrDefault throws if the subject repeats a key,
            // for example two OU parts, and the whole parse then fails into the catch. Surrounding
            // double or single quotes are stripped, so "North, South" becomes North, South.
            var part = subjectParts.SingleOrDefault(x => string.Compare(x.Item1, partName, true) == 0)?.Item2;

            if (part == null)
                return null;
            else if (part.StartsWith("\"") && part.EndsWith("\""))
                return part.Substring(1, part.Length - 2);
            else if (part.StartsWith("'") && part.EndsWith("'"))
                return part.Substring(1, part.Length - 2);

            return part;
        }

        public async Task<ServiceResponse<X509Certificate2>> GetCertificate()
        {
            var response = new ServiceResponse<X509Certificate2>();

            X509Certificate2 certificate;
            // On a cache hit the same certificate object is handed to every caller.
            if (!_memoryCacheService.TryGetValue<X509Certificate2>(_cacheKeyX509Cetificate, out certificate))
            {
                try
                {
                    var readerResponse = await GetReader();
                    if (readerResponse.Success)
                    {
                        var responseApdu = await RunApdu(ExportCertificate());
                        if (responseApdu.SW1 != 0x90)
                        {
                            response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error exporting smart card data");
                        }
                        else
                        {
                            // The response data is parsed as the encoded certificate. Malformed
                            // bytes throw, and the catch below reports that.
                            certificate = new X509Certificate2(responseApdu.GetData());

                            _memoryCacheService.Set<X509Certificate2>(_cacheKeyX509Cetificate, certificate);
                        }
                    }
                    else
                    {
                        response.AddError(readerResponse.Status);
                    }
                }
                catch (Exception ex)
                {
                    var message = "Unable to get export from smart card";
                    _logger.LogError(ex, message);

                    response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
                }
            }

            response.Data = certificate;

            return response;
        }

        private CommandApdu ExportCertificate()
        {
            // The extended case lets a certificate longer than 256 bytes come back in a single
            // response.
            return new CommandApdu(IsoCase.Case2Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x04,
                P1 = 0x04,
                P2 = 0x00,
            };
        }
    }
}
