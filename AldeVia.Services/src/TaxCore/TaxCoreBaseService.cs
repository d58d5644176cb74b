/*
 * Base of the TaxCore clients. Send builds the URL from the settings and adds the JSON body. For
 * services given a token service, it also adds the authentication token header. It then maps the
 * HTTP answer, or the failure, into a ServiceResponse. All instances share one HttpClient kept in
 * the memory cache. A 401 answer on the first attempt removes the cached token and repeats the
 * request once with a fresh one.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.Models.Settings;
using AldeVia.Services;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public abstract class TaxCoreBaseService
    {
        private const string TokenHeader = "TaxCoreAuthenticationToken";

        protected readonly ILogger _logger;
        protected readonly IMemoryCache _memoryCache;
        protected readonly SettingsService _settingsService;
        private readonly TaxCoreTokenService? _tokenService;

        protected TaxCoreBaseService(ILogger logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService? tokenService)
        {
            _logger = logger;
            _memoryCache = memoryCache;
            _settingsService = settingsService;
            _tokenService = tokenService;
        }

        /// <summary>
        /// GetOrCreate keeps one client with a 30 second timeout for every TaxCore service. A
        /// timeout surfaces as TaskCanceledException, which the catch below reports as the internet
        /// being unavailable.
        /// </summary>
        private HttpClient Client => _memoryCache.GetOrCreate(CacheKey.HttpClient, _ => new HttpClient { Timeout = TimeSpan.FromSeconds(30) })!;

        /// <summary>
        /// Sends one request to TaxCore (base URL from the settings unless <paramref name="baseUrl"/> gives one)
        /// and reads the JSON answer; a bool answer is true on any success status.
        /// </summary>
        protected async Task<ServiceResponse<T>> Send<T>(HttpMethod method, string path, Func<TaxCoreSettings, object>? body = null, Func<TaxCoreSettings, string>? baseUrl = null)
        {
            var response = new ServiceResponse<T>();

            try
            {
                var settingsResponse = await _settingsService.GetSettings();
                var settings = settingsResponse.Data;
                // Missing settings are reported as a PIN that must be entered. Any settings error
                // is added before that code.
                if (settings == null)
                {
                    if (settingsResponse.Error != null)
                    {
                        response.AddError(settingsResponse.Error);
                    }
                    response.AddError(StatusCode.YouMustEnterPin);
                    return response;
                }

                // Trailing slashes of the base are trimmed, so exactly one slash joins it to the
                // path whether or not the base ends in one.
                var url = (baseUrl?.Invoke(settings) ?? settings.ApiUrl).TrimEnd('/') + "/" + path;
                // The loop runs at most twice; a second pass happens only after a 401 on attempt
                // 0.
                for (var attempt = 0; ; attempt++)
                {
                    // A new request is built on each pass because an HttpRequestMessage can't be
                    // sent twice. The body and token are also fetched again.
                    using var request = new HttpRequestMessage(method, url);
                    if (body != null)
                    {
                        // A body whose JSON text is null is sent as the JSON literal null.
                        request.Content = new StringContent(body(settings).ToJson() ?? "null", Encoding.UTF8, "application/json");
                    }
                    if (_tokenService != null)
                    {
                        // GetToken serves the cached token when there is one. A token failure ends
                        // the call with that error and sends nothing.
                        var tokenResponse = await _tokenService.GetToken();
                        if (!tokenResponse.Success)
                        {
                            response.AddError(tokenResponse.Error);
                            return response;
                        }
                        request.Headers.Add(TokenHeader, tokenResponse.Data);
                    }

                    using var httpResponse = await Client.SendAsync(request);
                    var text = await httpResponse.Content.ReadAsStringAsync();
                    if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && _tokenService != null && attempt == 0)
                    {
                        // The server no longer knows the cached token: get a new one and try once more.
                        _memoryCache.Remove(CacheKey.Token);
                        continue;
                    }

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        // For bool the answer body is not parsed, so any success status gives
                        // true.
                        response.Data = typeof(T) == typeof(bool) ? (T)(object)true : JsonConvert.DeserializeObject<T>(text);
                    }
                    else
                    {
                        _logger.LogError($"TaxCore {method} {url} answered {(int)httpResponse.StatusCode}: {text}");
                        response.AddError(ManufacturerStatusCode.ServerError, path);
                        // The global error is the answer text, or the status code and reason
                        // phrase when the body is empty.
                        response.SetGlobalError(text.HasValue() ? text : $"{(int)httpResponse.StatusCode} {httpResponse.ReasonPhrase}");
                    }
                    return response;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                _logger.LogError(ex, $"TaxCore {method} {path} is unreachable");
                // Connection errors and timeouts both count as no internet, and unlike other
                // failures they set no global error.
                response.AddError(StatusCode.InternetIsUnavailable, path);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"TaxCore {method} {path} failed");
                response.AddError(ManufacturerStatusCode.ServerError, path);
                response.SetGlobalError(ex.Message);
            }

            return response;
        }
    }
}
