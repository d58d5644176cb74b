/*
 * Audit progress in three stages: not started (0), started (1), finished (2).
 */
namespace AldeVia.Models.EF
{
    public enum AuditStatus
    {
        NotStarted = 0,
        Started = 1,
        Finished = 2
    }
}
