/*
 * Loads one firmware image when the object is constructed. Among the files in the settings folder
 * whose name without extension parses as an int, it picks the highest number, so "10.bin" beats
 * "9.bin". A missing folder, no matching file or a failed read only logs, leaving Firmware and
 * FirmwareVersion empty and IsFirmwareAvailable false.
 */
using NorraVio.Board.Settings;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareUpdate;

public class FirmwareRepository : IFirmwareRepository
{
    public byte[] Firmware { get; } = [];
    public string FirmwareVersion { get; } = string.Empty;

    public FirmwareRepository(ILogger<FirmwareRepository> logger, FirmwareSettings settings)
    {
        if (!Directory.Exists(settings.Path))
        {
            logger.LogWarning("Firmware-Path not found. Path : {FullPath}", Path.GetFullPath(settings.Path));
            return;
        }

        var file = Directory.GetFiles(settings.Path)
            .Select(item => new { file = item, filename = Path.GetFileNameWithoutExtension(item) })
            .Where(item => int.TryParse(item.filename, out _))
            .Select(item => new
            {
                item.file,
                firmwareNumber = int.Parse(item.filename)
            })
            .MaxBy(item => item.firmwareNumber)?.file;

        if (string.IsNullOrEmpty(file))
        {
            logger.LogWarning("No Firmware in Firmware-Path found. Path : {Path}", settings.Path);
            return;
        }

        try
        {
            Firmware = File.ReadAllBytes(file);
            var fileInfo = new FileInfo(file);
            FirmwareVersion = Path.GetFileNameWithoutExtension(fileInfo.Name);
            // Set last, so it is true only if the bytes and the version were both read without an
            // exception.
            IsFirmwareAvailable = true;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Unhandled Exception in reading Firmware. File : {File}", file);
        }
    }

    public bool IsFirmwareAvailable { get; }
}
