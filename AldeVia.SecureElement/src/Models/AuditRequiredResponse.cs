namespace AldeVia.SecureElement.Models
{
    public class AuditRequiredResponse
    {
        public ulong Sum { get; set; }
        public ulong Limit { get; set; }

        /// <summary>
        /// Three quarters of the limit used, the point from which SEForwardDirectiveService reports it too.
        /// </summary>
        public bool IsAuditRequired => Sum * 4 >= Limit * 3;
    }
}
