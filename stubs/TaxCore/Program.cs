// Stand-in for the tax authority's TaxCore server (routes), used for local runs and tests.
using AldeVia.Models.TaxCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace TaxCoreStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var server = new TaxCoreServer();

            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (JsonException ex)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    await context.Response.WriteAsync("The body is not valid JSON: " + ex.Message);
                }
            });

            // The token is issued for whatever uid the JSON body names, with no client-certificate
            // check, whereas TaxCore authenticates this request with the secure element's
            // certificate.
            app.MapPost("api/v3/sdc/token", async (HttpRequest r) => server.Token((await Json.Read<JObject>(r))?["uid"]?.ToString()));
            app.MapGet("api/v3/tax-rates", () => Json.Ok(server.TaxRates()));
            app.MapGet("time", () => Results.Text(DateTime.UtcNow.ToString("o")));

            var sdc = app.MapGroup("api/v3/sdc").AddEndpointFilter(async (context, next) =>
            {
                if (server.UidOf(context.HttpContext.Request.Headers["TaxCoreAuthenticationToken"]) is not string uid)
                {
                    return Results.Unauthorized();
                }
                context.HttpContext.Items["uid"] = uid;
                return await next(context);
            });
            sdc.MapGet("initialization-commands", (HttpRequest r) => Json.Ok(server.InitializationCommands(Uid(r), OwnUrl(r))));
            sdc.MapPut("notify-online", (HttpRequest r) => Json.Ok(server.Pending(Uid(r))));
            sdc.MapPut("commands", async (HttpRequest r) => server.Processed(Uid(r), await Json.Read<List<CommandExecutionResult>>(r)));
            sdc.MapPost("audit", async (HttpRequest r) => server.Audit(Uid(r), await Json.Read<JObject>(r)));
            sdc.MapPost("audit-proof", async (HttpRequest r) => server.AuditProof(Uid(r), await Json.Read<ProofOfAuditRequest>(r)));
            sdc.MapGet("encryption-certificate", () => Json.Ok(new { certificate = server.EncryptionCertificate }));

            app.MapPost("admin/commands/{uid}", async (string uid, HttpRequest r) => Json.Ok(server.Queue(uid, await Json.Read<List<Command>>(r))));
            app.MapGet("admin/state/{uid}", (string uid) => Json.Ok(server.State(uid)));

            app.Run();
        }

        private static string Uid(HttpRequest request) => (string)request.HttpContext.Items["uid"]!;

        private static string OwnUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";
    }

    internal static class Json
    {
        public static readonly JsonSerializerSettings Settings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() }
        };

        public static string Write(object value) => JsonConvert.SerializeObject(value, Settings);

        public static IResult Ok(object value) => Results.Content(Write(value), "application/json", Encoding.UTF8);

        public static async Task<T?> Read<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync(), Settings);
    }
}
