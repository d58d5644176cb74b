/*
 * Identifiers for application settings, numbered in blocks of a hundred per area: database 1–2,
 * sync 100, device 200–202, audit 300, cleanup 400 and email 500–506.
 */
namespace AldeVia.Models.EF
{
    public enum ApplicationSettingsType
    {
        DB_LastScriptIndex = 1,
        DB_LockTime = 2,

        Sync_NotifyOnlineMinutes = 100,

        ESDC_DeviceSerialNumber = 200,
        ESDC_RootFolder = 201,
        ESDC_UpdateURL = 202,

        Audit_IntervalMinutes = 300,

        Cleanup_DeleteRequestOlderThanDays = 400,

        Email_Host = 500,
        Email_DisplayName = 501,
        Email_From = 502,
        Email_To = 503,
        Email_Username = 504,
        Email_Password = 505,
        Email_Port = 506
    }
}
