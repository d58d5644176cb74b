/*
 * Checks whether a host is reachable by sending one blocking HTTP GET to its root, or to a default
 * host. It reports whether the reply has a success status.
 */
namespace AldeVia.Models.Helpers
{
    public static class CheckInternetAvailable
    {
        public static bool IsAvailable(string host = "203.0.113.10")
        {
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("http://" + host + "/");
                client.Timeout = TimeSpan.FromSeconds(5.0);
                // Waits at most five seconds. Timeouts, DNS or connection failures and any other
                // exception land in the catch and give false.
                HttpResponseMessage result = client.GetAsync("").GetAwaiter().GetResult();
                result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
