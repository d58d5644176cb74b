/*
 * Downloads a file to a path, streaming it, and raises ProgressChanged after each block written.
 * The event comes on the caller's synchronization context (the form's thread when a form awaits
 * StartDownload). It is raised only while the server tells the file's size, since the percentage
 * needs it.
 */
using System.Net.Http;

namespace AldeVia.Monitor.Helpers;

public class HttpClientDownloadWithProgress
{
    public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

    public event ProgressChangedHandler ProgressChanged;

    private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };

    public async Task StartDownload(string url, string path)
    {
        using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
        response.EnsureSuccessStatusCode();
        var totalFileSize = response.Content.Headers.ContentLength;

        await using var input = await response.Content.ReadAsStreamAsync();
        await using var output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true);
        var buffer = new byte[81920];
        long totalBytesDownloaded = 0;
        int read;
        while ((read = await input.ReadAsync(buffer)) > 0)
        {
            await output.WriteAsync(buffer.AsMemory(0, read));
            totalBytesDownloaded += read;
            if (totalFileSize > 0)
            {
                ProgressChanged?.Invoke(totalFileSize, totalBytesDownloaded, Math.Round(100d * totalBytesDownloaded / totalFileSize.Value, 2));
            }
        }
    }
}
