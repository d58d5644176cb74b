namespace AldeVia.SecureElement.Models
{
    public class AuditRequiredResponse
    {
        public ulong Sum { get; set; }
        public ulong Limit { get; set; }
    }
}
