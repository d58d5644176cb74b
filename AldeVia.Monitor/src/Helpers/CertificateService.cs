/*
 * Copies the tax authority's production and test root and intermediate certificates from .cer
 * files into the local machine stores on a background task. Each certificate is added only if its
 * thumbprint is not already in the store. The caller returns at once, and failures are only
 * logged.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace AldeVia.Monitor.Helpers;

public class CertificateService
{
    private readonly ILogger _logger;

    public CertificateService(ILogger<CertificateService> logger)
    {
        _logger = logger;
    }

    public void Install()
    {
        Task.Factory.StartNew(() => 
        {
            try
            {
                // These run in this order, and the first exception ends the batch, so any
                // certificates after it are not installed on that run.
                Install("root-prod-poreska.cer", StoreName.Root);
                Install("inter-prod-poreska.cer", StoreName.CertificateAuthority);
                Install("root-test-poreska.cer", StoreName.Root);
                Install("inter-test-poreska.cer", StoreName.CertificateAuthority);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to install certificates!");
            }
        });
    }

    private void Install(string fileName, StoreName storeName)
    {
        // Relative names resolve against the process's current directory, and a missing file is
        // skipped without any log entry.
        if (File.Exists(fileName))
        {
            using X509Certificate2 certificate = new X509Certificate2(fileName);
            using X509Store store = new X509Store(storeName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            var results = store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, true);
            if (results.Count == 0)
            {
                store.Add(certificate);
                store.Close();
            }
        }
    }
}
