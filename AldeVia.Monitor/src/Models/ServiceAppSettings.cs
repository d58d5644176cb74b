/*
 * An installed service's appsettings.json, as InstallerForm reads and rewrites it: the two values
 * it sets are typed, every other member of the file is kept as it was.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AldeVia.Monitor.Models;

public class ServiceAppSettings
{
    public string Urls { get; set; }

    public ConnectionStrings ConnectionStrings { get; set; } = new ConnectionStrings();

    [JsonExtensionData]
    public IDictionary<string, JToken> Other { get; set; } = new Dictionary<string, JToken>();

    public override string ToString() => JsonConvert.SerializeObject(this, Formatting.Indented);
}

public class ConnectionStrings
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string AldeViaDatabase { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken> Other { get; set; } = new Dictionary<string, JToken>();
}
