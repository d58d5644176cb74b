/*
 * Status messages with fixed values 0–17, covering device and card state, audit progress, updates,
 * errors and PIN expiry.
 */
namespace AldeVia.Models.EF
{
    public enum MessageType
    {
        AllOk = 0,
        NotInitialized = 1,
        NoReaderFound = 2,
        NoCardFound = 3,
        CardIsInvalid = 4,
        PinRequired = 5,

        CommandInProgress = 6,

        AuditStorageAlmostFull = 7,
        AuditStorageFull = 8,
        AuditRequired = 9,
        AuditInProgress = 10,
        AuditTimeForAudit = 11,
        AuditCompleted = 12,

        ApplicationUpdateAvailable = 13,
        InitializationFailed = 14,

        Unknown = 15,
        Error = 16,
        SePinExpired = 17
    }
}
