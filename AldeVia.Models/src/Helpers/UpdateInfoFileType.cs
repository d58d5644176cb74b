/*
 * Kinds of update file: database (0), 32-bit app (1) and 64-bit app (2).
 */
namespace AldeVia.Models.Helpers
{
    public enum UpdateInfoFileType
    {
        DB = 0,
        AppX86 = 1,
        AppX64 = 2,
    }
}
