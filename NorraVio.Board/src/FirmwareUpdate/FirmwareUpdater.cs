/*
 * Runs one firmware update attempt for a single channel. It drives an IFluentUpdater through Open,
 * Init, Erase, Write and Close in that order, using the image and version from the shared
 * IFirmwareRepository. The constructor builds the updater from the two factories and subscribes to
 * its status stream only to log each event. Dispose releases both the updater and that
 * subscription. UpdateAsync maps the outcome to Success after the reboot wait, NotFound when Init
 * fails, or Failed otherwise.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using NorraVio.Core.Extensions;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Hardware.HardwareCommunications;
using Microsoft.Extensions.Logging;

namespace NorraVio.Board.FirmwareUpdate;

public class FirmwareUpdater : IFirmwareUpdater
{
    /// <summary>
    /// Wait after Close before success is returned. The log shows it as 2 seconds because 2200 /
    /// 1000 is integer division.
    /// </summary>
    private const int MillisecondsDelayForResetAfterFirmwareInstall = 2200;
    private readonly FirmwareUpdaterInput _input;
    private readonly ILogger<FirmwareUpdater> _logger;
    private readonly IFirmwareRepository _repository;
    private readonly IFluentUpdater _updater;
    private readonly CompositeDisposable _updaterDisposable = new();

    public FirmwareUpdater(ILogger<FirmwareUpdater> logger, IFirmwareRepository repository, IFluentFtdiFactory fluentFtdiFactory,
        IFluentUpdaterFactory fluentUpdaterFactory,
        FirmwareUpdaterInput input)
    {
        _logger = logger;
        _repository = repository;
        _input = input;

        _updater = fluentUpdaterFactory.Create(new FluentUpdaterConfig(_logger, fluentFtdiFactory.Create()));
        // Do only runs its handler once something subscribes, hence the empty onNext subscription
        // kept alive until Dispose.
        _updater.UpdateStatus.Do(UpdateStatusSubscription)
            .Subscribe(
                _ => { },
                ex => _logger.LogError(ex, "Error in update status subscription"),
                () => _logger.LogDebug("Update status subscription complete")
            ).DisposeWith(_updaterDisposable);
    }

    public IObservable<FirmwareResult<UpdateStatus>> UpdateStatus => _updater.UpdateStatus;

    /// <summary>
    /// No retry loop happens here: retryCounter is only passed into each step and the log, so
    /// status events carry the attempt number.
    /// </summary>
    public async Task<FirmwareUpdaterResult> UpdateAsync(int retryCounter)
    {
        try
        {
            if (!_repository.IsFirmwareAvailable) return FirmwareUpdaterResult.Failed;

            _logger.LogInformation("Starting update ({Retry})", retryCounter);

            // Each step throws on failure, so a later step never runs after an earlier one fails.
            _updater.Open(_input.Id.LocationId, retryCounter)
                .Init(retryCounter)
                .Erase(retryCounter)
                .Write(_repository.Firmware, retryCounter);
            // If Close throws here, the general catch below calls Close a second time.
            _updater.Close();

            _logger.LogInformation("Waiting {Seconds} seconds for board to reboot..",
                MillisecondsDelayForResetAfterFirmwareInstall / 1000);
            await Task.Delay(MillisecondsDelayForResetAfterFirmwareInstall).ConfigureAwait(false);

            return FirmwareUpdaterResult.Success;
        }
        catch (FluentUpdaterInitUpdateException fluentUpdaterInitUpdateException)
        {
            // This catch must precede the general one because the Init exception type is caught
            // there too. Init failures are reported as NotFound rather than Failed.
            _logger.LogError(fluentUpdaterInitUpdateException, "Error on Init on Updating to Version {Version}: Message :{Message}",
                _repository.FirmwareVersion, fluentUpdaterInitUpdateException.Message);
            try
            {
                _updater.Close();
            }
            catch (Exception)
            {
                // Close errors are logged without the exception so that the original result is
                // still returned.
                _logger.LogError("Could not close after init exception");
            }

            return FirmwareUpdaterResult.NotFound;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error Updating to Version {Version}: Message :{Message}", _repository.FirmwareVersion, ex.Message);
            try
            {
                _updater.Close();
            }
            catch (Exception)
            {
                _logger.LogError("Could not close after exception");
            }

            return FirmwareUpdaterResult.Failed;
        }
    }

    public string FirmwareVersion => _repository.FirmwareVersion;
    public bool IsFirmwareAvailable => _repository.IsFirmwareAvailable;

    public void Dispose()
    {
        _updater.Dispose();
        _updaterDisposable.Dispose();
    }

    /// <summary>
    /// Only logs and never throws back into the stream, so status handling cannot stop an update.
    /// </summary>
    private void UpdateStatusSubscription(FirmwareResult<UpdateStatus> item)
    {
        if (item.HasError)
            _logger.LogError(item.Exception, "Error updating firmware");
        else
            _logger.LogInformation("Update Type: {Stage}, Percentage: {Percentage}%, Retry: {Retry}, Elapsed {Duration}",
                item.Value?.Type.ToString(), item.Value?.PercentageDone.ToString(), item.Value?.Retry.ToString(),
                item.Value?.Duration.ToString());
    }
}
