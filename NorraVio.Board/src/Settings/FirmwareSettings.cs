namespace NorraVio.Board.Settings;

/// <summary>
/// Section "Firmware": the folder holding the board firmware files, each named by its version
/// number (e.g. "12.bin").
/// </summary>
public class FirmwareSettings
{
    public string Path { get; set; } = "Firmware";
}
