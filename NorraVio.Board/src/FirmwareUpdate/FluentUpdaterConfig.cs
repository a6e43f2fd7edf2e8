/*
 * Bundles the logger and the FTDI wrapper that FluentUpdaterFactory needs to build a
 * FluentUpdater.
 */
using NorraVio.Ftdi.FluentInterface;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareUpdate;

public class FluentUpdaterConfig
{
    public FluentUpdaterConfig(ILogger logger, IFluentFtdi fluentFtdi)
    {
        Logger = logger;
        FluentFtdi = fluentFtdi;
    }

    public ILogger Logger { get; }
    public IFluentFtdi FluentFtdi { get; }
}
