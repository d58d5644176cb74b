/*
 * Starts the real service host through Program.CreateHostBuilder on a free local port and connects
 * a SignalR client to its message hub, so subclasses can test it over HTTP. StartService must run
 * before any request or Received. Dispose closes the hub, stops and disposes the host, then lets
 * the base environment clean up. Messages collects every message type pushed to the client, and
 * Received waits until a given one has arrived.
 */
using System.Text;
using AldeVia.API;
using AldeVia.Models.EF;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;

namespace AldeVia.Tests
{
    /// <summary>The service as Program starts it, on 127.0.0.1, with a hub client listening.</summary>
    public abstract class ApiHost : TestEnvironment
    {
        protected readonly string Url = $"http://127.0.0.1:{FreePort()}";
        protected readonly HttpClient Client;
        protected readonly List<MessageType> Messages = new();
        protected IHost Host = null!;
        protected HubConnection Hub = null!;

        protected ApiHost()
        {
            Client = new HttpClient { BaseAddress = new Uri(Url + "/api/v3/") };
        }

        protected async Task StartService(params string[] args)
        {
            // --urls is appended after the test's own arguments, so the host listens on Url.
            Host = Program.CreateHostBuilder(args.Concat(new[] { "--urls", Url }).ToArray()).Build();
            await Host.StartAsync();
            Hub = new HubConnectionBuilder().WithUrl(Url + "/LpfrMessageHub").Build();
            // Hub callbacks arrive on another thread, so Messages is touched only under its lock;
            // the message text is ignored.
            Hub.On<MessageType, string>("ReceiveMessage", (messageType, _) => { lock (Messages) Messages.Add(messageType); });
            await Hub.StartAsync();
        }

        public override void Dispose()
        {
            Hub?.DisposeAsync().AsTask().Wait();
            Host?.StopAsync().Wait();
            Host?.Dispose();
            base.Dispose();
        }

        protected async Task<JToken> GetJson(string path) => Parse(await Client.GetStringAsync(path));

        /// <summary>JSON, or the plain text MVC writes for a string result (the PIN codes, one setting).</summary>
        private static JToken Parse(string body) => body.Length > 0 && "{[\"".Contains(body[0]) ? JToken.Parse(body) : new JValue(body);

        protected async Task<(int Status, JToken Body)> Send(HttpMethod method, string path, string json)
        {
            var response = await Client.SendAsync(new HttpRequestMessage(method, path) { Content = new StringContent(json, Encoding.UTF8, "application/json") });
            var body = await response.Content.ReadAsStringAsync();
            return ((int)response.StatusCode, Parse(body));
        }

        protected Task<(int Status, JToken Body)> EnterPin(string pin = "1234") => Send(HttpMethod.Post, "pin", $"\"{pin}\"");

        /// <summary>
        /// Flattens the error codes of every modelState entry into one array; a single entry whose
        /// errors are ["2100"] gives { "2100" }.
        /// </summary>
        protected static string[] Errors(JToken body) => body["modelState"]!.SelectMany(x => x["errors"]!).Select(x => (string)x!).ToArray();

        protected Task Received(MessageType messageType) => Eventually(() => { lock (Messages) return Task.FromResult(Messages.Contains(messageType)); });
    }
}
