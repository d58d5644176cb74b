/*
 * Appends the RSA/SHA512 and ECDSA/SHA512 entries to the multi-string Functions value under a
 * local-machine SSL cryptography configuration key. The work runs on a background task, and its
 * failures are only logged. GetRegistryKey supplies the HKEY_LOCAL_MACHINE base key in the native
 * view, which the fix then uses to open the subkey for writing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace AldeVia.Monitor.Helpers;

public class RegistryService
{
    private readonly ILogger _logger;

    public RegistryService(ILogger<RegistryService> logger)
    {
        _logger = logger;
    }
    
    public void FixCryptographySsl()
    {
        Task.Factory.StartNew(() =>
        {
            try
            {
                // Passing null returns the base key itself. The subkey is opened writable, and if
                // it does not exist the result is null and nothing is changed.
                using var baseKey = GetRegistryKey(null);
                using var key = baseKey?.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Cryptography\Configuration\Local\SSL\00010003", true);
                if (key != null)
                {
                    var functionsObj = key.GetValue("Functions");
                    if (functionsObj != null)
                    {
                        // Only a multi-string value arrives as string[], so a value of any other
                        // type is left alone.
                        if (functionsObj is string[] functions)
                        {
                            var isUpdated = false;
                            var functionsList = functions.ToList();
                                
                            if (!functionsList.Contains("RSA/SHA512"))
                            {
                                functionsList.Add("RSA/SHA512");
                                isUpdated = true;
                            }

                            if (!functionsList.Contains("ECDSA/SHA512"))
                            {
                                functionsList.Add("ECDSA/SHA512");
                                isUpdated = true;
                            }

                            // The value is written only when an entry was appended, so later runs
                            // change nothing. New entries go after the existing ones.
                            if (isUpdated)
                            {
                                key.SetValue("Functions", functionsList.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to write registry key!");
            }
        });
    }

    public RegistryKey GetRegistryKey(string keyPath)
    {
        // On a 64-bit system the 64-bit view keeps a 32-bit process from being redirected to
        // WOW6432Node.
        var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
            Environment.Is64BitOperatingSystem
                ? RegistryView.Registry64
                : RegistryView.Registry32);

        if (!string.IsNullOrEmpty(keyPath))
        {
            using (registryKey)
            {
                return registryKey.OpenSubKey(keyPath);
            }
        }

        return registryKey;
    }
}
