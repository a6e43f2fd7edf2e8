/*
 * Formats byte counts as text in 1024-steps and bit counts in 1000-steps, and converts bytes to
 * megabytes.
 */
namespace SollaRix.Server.Utils.Common.Extensions;

public static class SizeConversionExtensions
{
    /// <summary>
    /// Two divisions by 1024 in float arithmetic, widened to double: 3145728 bytes gives 3.
    /// </summary>
    public static double ByteToMegabyte(this long bytes) => bytes / 1024f / 1024f;

    public static string ByteToHumanReadable(this double bytes, string format = "0.##")
        => ConvertToHumanReadable(bytes, format);

    public static string ByteToHumanReadable(this long bytes, string format = "0.##")
       => ConvertToHumanReadable(bytes, format);

    public static string ByteToHumanReadable(this ulong bytes, string format = "0.##")
        => ConvertToHumanReadable(bytes, format);

    private static string ConvertToHumanReadable(double bytes, string format = "0.##")
    {
        string[] units = ["B", "KiB", "MiB", "GiB", "TiB", "PiB", "EiB", "ZiB", "YiB"];
        int counter = 0;
        // Divides until the value is below 1024 or the last unit is reached: 1536 ends at 1.5 with
        // counter 1, giving "1.5 KiB".
        for (; bytes >= 1024 && counter < units.Length - 1; counter++, bytes /= 1024)
        {
        }
        return bytes.ToString(format) + " " + units[counter];
    }

    public static string BitToHumanReadable(this long bytes, string format = "0.##")
    {
        double value = bytes;
        string[] units = ["Bit", "KBit", "MBit", "GBit", "TBit", "PBit", "EBit", "ZBit", "YBit"];
        int counter = 0;
        // Same loop in steps of 1000: 1500000 gives "1.5 MBit".
        for (; value >= 1000 && counter < units.Length - 1; counter++, value /= 1000)
        {
        }
        return value.ToString(format) + " " + units[counter];
    }
}
