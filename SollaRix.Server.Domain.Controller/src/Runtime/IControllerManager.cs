/*
 * Runtime contract for testers in which one implementer handles the commands for connecting,
 * disconnecting, certificate trust, settings, channel assignment and error confirmation, along
 * with the queries for availability, listing and channels. It also exposes direct methods for
 * startup, state lookup, queuing and controlling scripts, deleting data, streaming and forwarding
 * temperatures. Disposal is asynchronous through IAsyncDisposable.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.StreamControl;
using NorraVio.Device.Messages.Scripts.Commands;

namespace SollaRix.Server.Domain.Controller.Runtime;

/// <summary>
/// Each handler interface listed here obliges the implementer to provide its handler method, so any
/// command or query added to this list needs a matching implementation.
/// </summary>
public interface IControllerManager : IAsyncDisposable,
    ICommandHandler<ConnectTesterCommand>,
    ICommandHandler<DisconnectTesterCommand>,
    ICommandHandler<RenewPatTesterCertificateTrustCommand>, 
    ISingleQueryHandler<IsTesterNameAvailableQuery, IsTesterNameAvailableResult>,
    ISingleQueryHandler<IsTesterNetworkAddressAvailableQuery, IsTesterNetworkAddressAvailableResult>,
    ICommandHandler<UpdatePatTesterSettingsCommand>,
    IQueryHandler<ListController, ListResult<RuntimeControllerStateDto>>,
    IQueryHandler<GetController, SingleResult<RuntimeControllerStateDto>>,
    ICommandHandler<ResetChannelCommand>,
    ICommandHandler<AssignTestCellToChannelCommand>,
    ICommandHandler<UnassignTestCellFromChannelCommand>,
    ICommandHandler<ConfirmErrorsOnChannelsCommand>,
    ICommandHandler<SetBuildInChamberTemperatureCommand>,
    ICommandHandler<AssignTemperatureControllerToChannelCommand>,
    ICommandHandler<UnassignTemperatureControllerFromChannelCommand>,
    ICommandHandler<UnassignDeletedTemperatureControllerFromChannelsCommand>,
    ISingleQueryHandler<GetChannelForTestCellQuery, SollaRix.Server.Domain.Common.Contract.TestCells.ChannelReferenceDto>,
    IListQueryHandler<ListUnassignedChannelsWithCells, UnassignedChannelWithCellResultDto>,
    ISingleQueryHandler<GetUnassignedChannelWithCell, UnassignedChannelWithCellResultDto>,
    ISingleQueryHandler<GetControllerChannelMultimeter, MultiMeterDto> {
	Task StartAsync();
    Guid? GetControllerIdByName(string name);
    IList<ControllerState> GetControllerStates();
    Task<Guid[]> GetAllControllerIdsFromDatabaseAsync();
    Task QueueScriptAsync(Guid controllerId, QueueScriptData data);
    Task ExecuteScriptActionAsync(BaseScriptExecutionAction action);
    /// <summary>
    /// The execution id and attempt number together identify one run, and the Lua code is aimed at
    /// a single channel of that controller.
    /// </summary>
    Task LiveUpdateScriptAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, Guid channelId, string luaCode);
    Task RequestDeleteDataAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt, string fileName);

    ControllerState GetControllerState(Guid controllerId);
	Task<IControlledStream> StartDataStreamAsync(StartStreamData request, IStreamDataResultItemSubscriptionTarget target);

	/// <summary>
	/// Adds an untilLineNumber limit to the same execution, attempt and file addressing used by
	/// RequestDeleteDataAsync.
	/// </summary>
	Task RequestDeleteDataUntilAsync(Guid controllerId, Guid scriptExecutionId, int scriptExecutionAttempt,
	    string fileName, long untilLineNumber);
	/// <summary>
	/// Returns a Result&lt;bool&gt;, so callers inspect the result to learn whether confirming
	/// errors on that one channel worked.
	/// </summary>
	Task<Result<bool>> ConfirmErrorOnChannelAsync(Guid controllerId, Guid channelId);

    /// <summary>
    /// Keyed by temperature controller id, not controller id; the set point and slope may be
    /// absent, while the current temperature is always given.
    /// </summary>
    Task SendTemperatureToScriptAsync(Guid temperatureControllerId, double? setPointTemperature, double currentTemperature,double? slope);
    bool? IsControllerConnected(Guid controllerId);
    IList<RuntimeController> GetAllControllers();
}
