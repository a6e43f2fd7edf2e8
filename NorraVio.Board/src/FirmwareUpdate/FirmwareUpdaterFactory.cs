/*
 * Builds a FirmwareUpdater for each channel input with the shared logger and repository. Each
 * Create invokes both factory delegates and passes on what they return.
 */
using NorraVio.Ftdi.FluentInterface;
using Microsoft.Extensions.Logging;


namespace NorraVio.Board.FirmwareUpdate;

public class FirmwareUpdaterFactory(
    ILogger<FirmwareUpdater> logger,
    IFirmwareRepository repository,
    Func<IFluentFtdiFactory> fluentFtdiFactory, 
    Func<IFluentUpdaterFactory> fluentUpdaterFactory
)
    : IFirmwareUpdaterFactory
{
    public IFirmwareUpdater Create(FirmwareUpdaterInput input)
    {
        return new FirmwareUpdater(logger, repository, fluentFtdiFactory.Invoke(), fluentUpdaterFactory.Invoke(), input);
    }
}
