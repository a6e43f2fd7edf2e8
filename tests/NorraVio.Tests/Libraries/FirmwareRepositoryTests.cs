/*
 * Checks that FirmwareRepository picks the file with the highest numeric name from its configured
 * folder, and that it reports no firmware when the folder does not exist.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Board.Settings;

namespace NorraVio.Tests.Libraries;

public class FirmwareRepositoryTests
{
    [Fact]
    public void Takes_the_file_with_the_highest_version_number_and_ignores_other_names()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllBytes(Path.Combine(folder, "9.bin"), [9]);
            // 12 must win over 9, so names are compared as numbers; compared as strings, 9 would
            // sort last.
            File.WriteAllBytes(Path.Combine(folder, "12.bin"), [1, 2]);
            // A name that is not a plain number is skipped, even though 99 would be the highest.
            File.WriteAllBytes(Path.Combine(folder, "v99.bin"), [99]);

            var repository = new FirmwareRepository(NullLogger<FirmwareRepository>.Instance, new FirmwareSettings { Path = folder });

            Assert.True(repository.IsFirmwareAvailable);
            Assert.Equal("12", repository.FirmwareVersion);
            Assert.Equal([1, 2], repository.Firmware);
            Assert.False(new FirmwareRepository(NullLogger<FirmwareRepository>.Instance, new FirmwareSettings { Path = Path.Combine(folder, "none") }).IsFirmwareAvailable);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
