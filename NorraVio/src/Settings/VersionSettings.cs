/*
 * Holds two version file names, each starting as an empty string rather than null.
 */
namespace NorraVio.Settings;

public class VersionSettings
{
    public string BaseVersionFile { get; set; } = string.Empty;
    public string ControllerVersionFile { get; set; } = string.Empty;
}
