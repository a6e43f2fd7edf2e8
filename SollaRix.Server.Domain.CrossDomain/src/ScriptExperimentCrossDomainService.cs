/*
 * Bridges the script domain to experiment data. It forwards experiment-change notifications, maps
 * a stored experiment into a script-facing record with an open flag, and derives a default start
 * temperature for one cell group. The temperature lookup walks the group's cells and resolves each
 * cell's channel, then its temperature controller, through queries sent by the command executor;
 * it then compares the controllers' set points. Repository loads join the caller's shared
 * transaction, while the queries run without cancellation.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Experiments.Definition;
using SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain;

public class ScriptExperimentCrossDomainService : IScriptExperimentCrossDomainService
{
    private readonly INotificationService _notificationService;
    private readonly IExperimentRepository _experimentRepository;
    private readonly ICommandExecutor _commandExecutor;

    public ScriptExperimentCrossDomainService(
        INotificationService notificationService,
        IExperimentRepository experimentRepository, 
        ICommandExecutor commandExecutor)
    {
        _notificationService = notificationService;
        _experimentRepository = experimentRepository;
        _commandExecutor = commandExecutor;
    }

    public async Task ScriptInExperimentChangedAsync(Guid experimentId, string reason)
    {
        // The update is published under the entity name "Experiment" with the caller's reason
        // passed through unchanged.
        await _notificationService.NotifyOnUpdateAsync("Experiment", experimentId, reason).ConfigureAwait(false);
    }

    public async Task<Scripts.Scripts.CrossDomain.ScriptExperiment> LoadExperimentAsync(Guid experimentId, SharedTransaction transaction)
    {
        Domain.Experiments.Definition.Models.Experiment? ex = await _experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);

        // A missing experiment yields null; the flag is true only when the state is
        // ExperimentState.Open.
        return ex == null ? null : new Scripts.Scripts.CrossDomain.ScriptExperiment(ex.Id, ex.Name, ex.State == Domain.Experiments.Definition.Models.ExperimentState.Open);
    }

    public async Task<double?> GetDefaultStartTemperatureForScriptAsync(Guid experimentId, Guid experimentCellGroupId, SharedTransaction transaction)
    {
        // Get start temperatures for Experiment.
        Experiments.Definition.Models.Experiment? experiment = await _experimentRepository.LoadAsync(experimentId, transaction).ConfigureAwait(false);
        // An unknown experiment and a group id not in the experiment both end in null.
        Experiments.Definition.Models.CellGroup? group = experiment?.Groups.FirstOrDefault(i => i.Id == experimentCellGroupId);
        if (group == null)
        {
            return null;
        }

        double? lastTemperature = null;

        // Cells freed early take no part in choosing the start temperature.
        foreach (Experiments.Definition.Models.TestCellReference cellReference in group.Cells.Where(i => !i.FreedEarly))
        {
            SingleResult<ChannelReferenceDto> channel = await _commandExecutor.ExecuteQueryAsync<GetChannelForTestCellQuery, SingleResult<ChannelReferenceDto>>(new GetChannelForTestCellQuery(cellReference.TestCellTag), CancellationToken.None).ConfigureAwait(false);
            // Cells without a channel or temperature controller are skipped, so they neither set
            // nor contradict the temperature.
            if (channel.Result?.TemperatureController == null)
            {
                continue;
            }

            SingleResult<Chambers.Contract.TemperatureControllers.Dtos.RuntimeTemperatureControllerDto> controller = await _commandExecutor.ExecuteQueryAsync<GetTemperatureController, SingleResult<Chambers.Contract.TemperatureControllers.Dtos.RuntimeTemperatureControllerDto>>(new GetTemperatureController { TemperatureControllerId = channel.Result.TemperatureController.TemperatureControllerId }, CancellationToken.None).ConfigureAwait(false);
            Chambers.Contract.TemperatureControllers.Dtos.TemperatureControllerSetPointDto? setPoint = controller.Result?.SetPoint;
            if (setPoint == null)
            {
                continue;
            }

            // A set point that differs from an earlier one, as judged by IsSameTemperatureAs,
            // means there is no single default. For example, 25.0 then 25.0 gives 25.0, but 25.0
            // then 40.0 returns null.
            if (lastTemperature.HasValue && !lastTemperature.IsSameTemperatureAs(setPoint.Temperature))
            {
                return null;
            }

            lastTemperature = setPoint.Temperature;
        }

        // Still null when no counted cell had a set point, including when the group has no cells.
        return lastTemperature;
    }
}
