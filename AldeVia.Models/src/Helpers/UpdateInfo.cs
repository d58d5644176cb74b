/*
 * Describes an update as a version string and a set of files, each with a name, an
 * UpdateInfoFileType and optional raw content.
 */
namespace AldeVia.Models.Helpers
{
    public class UpdateInfo
    {
        public string Version { get; set; }
        public IEnumerable<UpdateInfoFile> Files { get; set; }
    }

    public class UpdateInfoFile
    {
        public string Name { get; set; } = null!;
        public UpdateInfoFileType Type { get; set; }
        public byte[]? FileContent { get; set; }
    }
}
