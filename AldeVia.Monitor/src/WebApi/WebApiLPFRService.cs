/*
 * The Monitor's client of the L-PFR service's REST API (api/v3). Every call answers a
 * ServiceResponse: the data on success, else the service's ErrorResponse (or one made from the
 * failure when the service cannot be reached).
 */
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;

namespace AldeVia.Monitor.WebApi;

/// <summary>
/// Program registers this class as a singleton. The base URL set by SetBaseUrl therefore applies to
/// every form, and one HttpClient is reused for all calls.
/// </summary>
public class WebApiLPFRService
{
    private readonly ILogger _logger;
    /// <summary>
    /// A call that takes longer than 60 seconds throws, and Send turns that into a global error.
    /// </summary>
    private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
    /// <summary>
    /// This matches the MonitorSettings defaults, localhost and 5000, until SetBaseUrl is called.
    /// </summary>
    private string _baseUrl = "http://localhost:5000/";

    public WebApiLPFRService(ILogger<WebApiLPFRService> logger)
    {
        _logger = logger;
    }

    public void SetBaseUrl(string host, int port)
    {
        _baseUrl = $"http://{host}:{port}/";
    }

    public Task<ServiceResponse<StatusResponse>> GetStatus() => Send<StatusResponse>(HttpMethod.Get, "Status");

    public Task<ServiceResponse<MonitorStatusResponse>> GetMonitorStatus() => Send<MonitorStatusResponse>(HttpMethod.Get, "monitor-status");

    public Task<ServiceResponse<LocalAuditResponse>> GetLocalAudit() => Send<LocalAuditResponse>(HttpMethod.Get, "local-audit");

    public Task<ServiceResponse<LocalCommandExecutionResponse>> ExecuteCommands(IEnumerable<Command> commands) =>
        Send<LocalCommandExecutionResponse>(HttpMethod.Post, "Commands", commands);

    public Task<ServiceResponse<List<ApplicationSettings>>> ApplicationSettings_Get() => Send<List<ApplicationSettings>>(HttpMethod.Get, "ApplicationSettings");

    public Task<ServiceResponse<bool>> ApplicationSettings_Update(List<ApplicationSettings> applicationSettings) =>
        Send<bool>(HttpMethod.Put, "ApplicationSettings", applicationSettings);

    /// <summary>
    /// Checks the PIN on the card: the service answers PinIsCorrect, PinIsIncorrect or CardIsLocked.
    /// </summary>
    public async Task<ServiceResponse<StatusCode>> EnterPin(string pin)
    {
        var response = new ServiceResponse<StatusCode>();
        // The PIN goes out as a JSON string body, and the answer is read as plain text because T
        // is string.
        var textResponse = await Send<string>(HttpMethod.Post, "Pin", pin);
        if (!textResponse.Success)
        {
            response.Error = textResponse.Error;
        }
        else if (textResponse.Data.IsValidEnum<StatusCode>())
        {
            response.Data = textResponse.Data.ToEnum<StatusCode>();
        }
        else
        {
            response.AddError(textResponse.Data);
        }

        return response;
    }

    private async Task<ServiceResponse<T>> Send<T>(HttpMethod method, string path, object? body = null)
    {
        // Send does not throw; connection failures, timeouts and unreadable JSON are caught below
        // and returned as errors.
        var response = new ServiceResponse<T>();
        try
        {
            using var request = new HttpRequestMessage(method, $"{_baseUrl}api/v3/{path}");
            // GET calls pass no body, so their request has no content.
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            using var httpResponse = await _httpClient.SendAsync(request);
            var text = await httpResponse.Content.ReadAsStringAsync();
            if (httpResponse.IsSuccessStatusCode)
            {
                // a string result comes as plain text, the rest as JSON
                response.Data = typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text);
            }
            else
            {
                // An empty error body deserializes to null. It is replaced by an empty
                // ErrorResponse, so Error is set on every unsuccessful status.
                response.Error = JsonConvert.DeserializeObject<ErrorResponse>(text) ?? new ErrorResponse();
            }
        }
        catch (Exception ex)
        {
            // The method and path are logged, and the exception's message becomes the response's
            // global error.
            _logger.LogError(ex, $"Error calling the L-PFR service: {method} {path}");
            response.SetGlobalError(ex.Message);
        }

        return response;
    }
}
