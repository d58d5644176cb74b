/*
 * Recursively copies a directory tree, overwriting existing target files and skipping any file
 * whose bare name is in the skip list, at every depth. Before each copy it raises ReportCopy with
 * the destination path. A copy error is logged, raised through ErrorOccured and not retried.
 * CopyAll descends into subdirectories only when the files at the current level report success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace AldeVia.Monitor.Helpers;

public class CopyFileService
{
    public delegate void ReportCopyProgressDelegate(string fileName);

    public delegate void ReportErrorDelegate(string details);
    
    public event ReportCopyProgressDelegate ReportCopy;
    
    public event ReportErrorDelegate ErrorOccured;
    
    private readonly ILogger _logger;

    public CopyFileService(ILogger<CopyFileService> logger)
    {
        _logger = logger;
    }

    public bool CopyAll(string sourceDir, string targetDir, List<string> skipFileNames = null)
    {
        // Creates the target folder and any missing parent folders, even when the source is empty.
        // It does nothing if the folder already exists.
        Directory.CreateDirectory(targetDir);

        var success = true;

        var files = Directory.GetFiles(sourceDir);
        if (files.Any())
        {
            foreach (var sourceFilePath in files)
            {
                if (sourceFilePath != null)
                {
                    var fileName = Path.GetFileName(sourceFilePath);

                    // List.Contains compares whole file names exactly and case-sensitively, so
                    // "a.txt" in the list does not skip "A.TXT".
                    if (skipFileNames == null || !skipFileNames.Contains(fileName))
                    {
                        var fileSuccess = false;

                        while (!fileSuccess)
                        {
                            try
                            {
                                var destinationPath = Path.Combine(targetDir, fileName);

                                ReportCopy?.Invoke(destinationPath);

                                File.Copy(sourceFilePath, destinationPath, true);
                                fileSuccess = true;
                            }
                            catch (Exception ex)
                            {
                                var details = $"Error copying file: '{fileName}'{Environment.NewLine}{ex}";

                                _logger.LogError(details);
                                ErrorOccured?.Invoke(details);

                                break;
                            }
                        }

                        success &= fileSuccess;
                    }
                }
            }
        }

        if (success)
        {
            foreach (var directory in Directory.GetDirectories(sourceDir))
            {
                if (!string.IsNullOrWhiteSpace(directory))
                {
                    // Each subdirectory maps to a folder of the same name under the target, for
                    // example src\logs to dst\logs. The &= keeps the result false once any subtree
                    // fails.
                    success &= CopyAll(directory, Path.Combine(targetDir, Path.GetFileName(directory)), skipFileNames);
                }
            }
        }

        return success;
    }
}
