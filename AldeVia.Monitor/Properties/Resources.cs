/*
 * The images the forms show. Every one is a blank placeholder (a transparent 24x24 bitmap) that
 * stands where the product's icons go; the names are those the designer files use.
 */
using System.Drawing;

namespace AldeVia.Monitor.Properties;

internal static class Resources
{
    private static Bitmap Blank() => new Bitmap(24, 24);

    internal static Bitmap outline_close_black_24dp => Blank();
    internal static Bitmap outline_file_download_black_24dp => Blank();
    internal static Bitmap outline_file_upload_black_24dp => Blank();
    internal static Bitmap outline_folder_black_24dp => Blank();
    internal static Bitmap outline_info_black_24dp1 => Blank();
    internal static Bitmap outline_new_releases_black_24dp => Blank();
    internal static Bitmap outline_pin_black_24dp => Blank();
    internal static Bitmap outline_save_black_24dp => Blank();
    internal static Bitmap outline_settings_black_24dp => Blank();
    internal static Bitmap outline_tune_black_24dp => Blank();
}
