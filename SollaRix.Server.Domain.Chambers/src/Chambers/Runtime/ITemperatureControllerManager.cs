/*
 * Gathers into one service every command and query about temperature controllers and their control
 * scripts: changing controllers and set points, debug reads and writes of temperature, and listing
 * or fetching controllers and scripts. It also offers a start hook and asynchronous disposal, a
 * name lookup and a script lookup keyed by temperature controller id, and Ensure operations that
 * other domains call with a command context to keep chamber connections and builtin controllers
 * consistent.
 */
using SollaRix.Server.Domain.Chambers.Contract;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Commands;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.Chambers.Models;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime;

public interface ITemperatureControllerManager :
    IAsyncDisposable,
    ICommandHandler<CreateOrUpdateTemperatureControllerCommand>,
    ICommandHandler<DeleteTemperatureControllerCommand>,
    ICommandHandler<TemperatureControllerSetTemperatureSetPointCommand>,
    IListQueryHandler<ListTemperatureControllers, RuntimeTemperatureControllerDto>,
    ISingleQueryHandler<GetTemperatureController, RuntimeTemperatureControllerDto>,
    ISingleQueryHandler<TemperatureControllerDebugGetTemperatureQuery, TemperatureControllerTestTemperatureGetResultDto>,
    ISingleQueryHandler<TemperatureControllerDebugSetTemperatureCommand, TemperatureControllerTestTemperatureSetResultDto>,
    ICommandHandler<CreateOrUpdateTemperatureControlScriptCommand>,
    ICommandHandler<DeleteChamberControlScriptCommand>,
    ICommandHandler<DuplicateTemperatureControllerScriptCommand>,
    IListQueryHandler<ListTemperatureControllerScripts, TemperatureControlScriptDto>,
    ISingleQueryHandler<GetTemperatureControlScript, TemperatureControlScriptDto>,
    ISingleQueryHandler<GetTemperatureControllerScriptForTemperatureController, TemperatureControlScriptDto>
{
    /// <summary>
    /// Counterpart to DisposeAsync, which the manager inherits from IAsyncDisposable. Together the
    /// two bound the manager's running lifetime.
    /// </summary>
    Task StartAsync();

    Task EnsureChamberDisconnectedAsync(Guid controllerId, Guid chamberId);

    string GetTemperatureControllerName(Guid temperatureControllerId);

    (TemperatureControllerDto chamber, TemperatureControlScriptDto script)? GetTemperatureControlScript(Guid temperatureControllerId);

    Task EnsureTemperatureControllerDeletedAsync(Guid controllerId, Guid? chamberId, ICommandContext context);

    /// <summary>
    /// Takes the owning controller's id and name and the temperature controller's id, name,
    /// assignment mode and type, so every value needed to describe the builtin temperature
    /// controller comes from the caller.
    /// </summary>
    Task EnsureBuiltinTemperatureControllerExistAndIsConnectedAsync(Guid controllerId, string controllerName, Guid temperatureControllerId, string temperatureControllerName, TemperatureControllerAssignmentMode assignmentMode, TemperatureControllerType type, ICommandContext context);
    /// <summary>
    /// existingTemperatureControllerIds is an array of ids handed in by the caller for the given
    /// controller.
    /// </summary>
    Task EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(Guid controllerId, Guid[] existingTemperatureControllerIds, ICommandContext context);
}
