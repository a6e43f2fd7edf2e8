/*
 * Translates integration-level assign and unassign commands, which name the controller, channel
 * and temperature controller by Ref values, into domain child commands that carry resolved Guids.
 * Each handler resolves references in a fixed order. At the first one that resolves to null, it
 * returns a validation failure naming that Ref property. Otherwise it sends the domain command
 * through the shared ICommandExecutor and returns that result unchanged. Name references are
 * resolved by child queries run through the same executor with the incoming context, while IdRef
 * values pass through with no lookup.
 */
namespace SollaRix.Server.Domain.Integrations.Integration;

using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Integrations.Contract.References;

/// <summary>
/// Handles assigning and unassigning temperature controllers to controller channels in integration operations
/// </summary>
public class AssignUnassignTemperatureControllerToChannelIntegrationService :
    ICommandHandler<AssignTemperatureControllerToChannelIntegrationCommand>,
    ICommandHandler<UnassignTemperatureControllerFromChannelIntegrationCommand>
{
    /// <summary>
    /// One executor runs both the lookup queries and the final domain command, so every call runs
    /// as a child of the incoming context.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public AssignUnassignTemperatureControllerToChannelIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    async Task<SollaRix.Server.Commands.Contract.ICommandResult> ICommandHandler<AssignTemperatureControllerToChannelIntegrationCommand>.HandleAsync(
        CommandContext<AssignTemperatureControllerToChannelIntegrationCommand> context)
    {
        var cmd = context.Command;

        // The controller must be resolved first because a channel given by name is looked up among
        // that controller's channels, which needs the controller id.
        var controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context).ConfigureAwait(false);
        if (controllerId == null)
            return CommandResult.ValidationFailed("Controller not found.", nameof(AssignTemperatureControllerToChannelIntegrationCommand), nameof(AssignTemperatureControllerToChannelIntegrationCommand.ControllerRef));

        var channelId = await ResolveChannelIdAsync(controllerId.Value, cmd.ChannelRef, context).ConfigureAwait(false);
        if (channelId == null)
            return CommandResult.ValidationFailed("Channel not found.", nameof(AssignTemperatureControllerToChannelIntegrationCommand), nameof(AssignTemperatureControllerToChannelIntegrationCommand.ChannelRef));

        // The temperature controller does not depend on the controller or channel, but it is only
        // checked after both succeed, so a request with several bad references reports only the
        // first one.
        var tcId = await ResolveTemperatureControllerIdAsync(cmd.TemperatureControllerRef, context).ConfigureAwait(false);
        if (tcId == null)
            return CommandResult.ValidationFailed("Temperature controller not found.", nameof(AssignTemperatureControllerToChannelIntegrationCommand), nameof(AssignTemperatureControllerToChannelIntegrationCommand.TemperatureControllerRef));

        return await _executor.ExecuteChildCommandAsync(
            new SollaRix.Server.Domain.Controllers.Contract.Commands.AssignTemperatureControllerToChannelCommand
            {
                ControllerId = controllerId.Value,
                ChannelId = channelId.Value,
                TemperatureControllerId = tcId.Value
            },
            context).ConfigureAwait(false);
    }

    /// <summary>
    /// Same resolution steps as the assign path without the temperature controller: the domain
    /// unassign command needs only the controller and channel ids.
    /// </summary>
    async Task<SollaRix.Server.Commands.Contract.ICommandResult> ICommandHandler<UnassignTemperatureControllerFromChannelIntegrationCommand>.HandleAsync(
        CommandContext<UnassignTemperatureControllerFromChannelIntegrationCommand> context)
    {
        var cmd = context.Command;

        var controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context).ConfigureAwait(false);
        if (controllerId == null)
            return CommandResult.ValidationFailed("Controller not found.", nameof(UnassignTemperatureControllerFromChannelIntegrationCommand), nameof(UnassignTemperatureControllerFromChannelIntegrationCommand.ControllerRef));

        var channelId = await ResolveChannelIdAsync(controllerId.Value, cmd.ChannelRef, context).ConfigureAwait(false);
        if (channelId == null)
            return CommandResult.ValidationFailed("Channel not found.", nameof(UnassignTemperatureControllerFromChannelIntegrationCommand), nameof(UnassignTemperatureControllerFromChannelIntegrationCommand.ChannelRef));

        return await _executor.ExecuteChildCommandAsync(
            new SollaRix.Server.Domain.Controllers.Contract.Commands.UnassignTemperatureControllerFromChannelCommand
            {
                ControllerId = controllerId.Value,
                ChannelId = channelId.Value
            },
            context).ConfigureAwait(false);
    }

    /// <summary>
    /// An IdRef is returned without checking that the controller exists, so the handlers'
    /// "Controller not found" can only come from a name that matched nothing. Any Ref kind other
    /// than IdRef or NameRef throws instead of failing validation.
    /// </summary>
    private async Task<System.Guid?> ResolveControllerIdAsync(Ref controllerRef, IExecutionContext context) => controllerRef switch
    {
        IdRef id => id.Value,
        NameRef nr => await ResolveControllerIdByNameAsync(nr.Value, context).ConfigureAwait(false),
        _ => throw new System.NotSupportedException($"Unsupported reference type: {controllerRef.GetType().Name}")
    };

    private async Task<System.Guid?> ResolveControllerIdByNameAsync(string name, IExecutionContext context)
    {
        // Uses the name as a search string and reads only the first page of at most 100 results,
        // then requires an exact ordinal case-insensitive match. For example, a search for "Oven
        // 1" that returns only "Oven 12" yields null. Controllers with null Settings never match.
        var listResult = await _executor.ExecuteChildQueryAsync<ListController, SollaRix.Server.Utils.Common.CQRS.ListResult<RuntimeControllerStateDto>>(
            new ListController { SearchString = name, CurrentPage = 0, PageSize = 100 }, context).ConfigureAwait(false);
        var c = listResult.Items.FirstOrDefault(x => System.String.Equals(x.Settings?.Name, name, System.StringComparison.OrdinalIgnoreCase));
        return c?.Id;
    }

    /// <summary>
    /// An IdRef channel id is returned directly without loading the controller. For other kinds,
    /// the controller state is fetched first. If the state or its channel array is missing, null is
    /// returned before the Ref kind is checked, so an unsupported kind only throws when channels
    /// were loaded.
    /// </summary>
    private async Task<System.Guid?> ResolveChannelIdAsync(System.Guid controllerId, Ref channelRef, IExecutionContext context)
    {
        if (channelRef is IdRef ir) return ir.Value;

        // Name-based resolution: load controller state to enumerate channels
        ChannelDto[] channels = null;
        
            var current = await _executor.ExecuteChildQueryAsync<GetController, SollaRix.Server.Utils.Common.CQRS.SingleResult<RuntimeControllerStateDto>>(new GetController { ControllerId = controllerId }, context).ConfigureAwait(false);
            channels = current.Result?.State?.Channels;
        
        if (channels == null) return null;
        if (channelRef is NameRef nr)
        {
            // Takes the first channel whose name equals the reference, ignoring case; with
            // duplicate names, the earlier one in the array wins.
            var c = channels.FirstOrDefault(x => System.String.Equals(x.Name, nr.Value, System.StringComparison.OrdinalIgnoreCase));
            return c?.Id;
        }
        throw new System.NotSupportedException($"Unsupported reference type: {channelRef.GetType().Name}");
    }

    private async Task<System.Guid?> ResolveTemperatureControllerIdAsync(Ref tcRef, IExecutionContext context) => tcRef switch
    {
        IdRef id => id.Value,
        NameRef nr => await ResolveTemperatureControllerIdByNameAsync(nr.Value, context).ConfigureAwait(false),
        _ => throw new System.NotSupportedException($"Unsupported reference type: {tcRef.GetType().Name}")
    };

    /// <summary>
    /// Mirrors the controller name lookup: it reads the first page of up to 100 search results and
    /// needs an exact ordinal case-insensitive match on the temperature controller's name. It
    /// returns that controller's id, or null if nothing matches.
    /// </summary>
    private async Task<System.Guid?> ResolveTemperatureControllerIdByNameAsync(string name, IExecutionContext context)
    {
        var listResult = await _executor.ExecuteChildQueryAsync<ListTemperatureControllers, SollaRix.Server.Utils.Common.CQRS.ListResult<RuntimeTemperatureControllerDto>>(
            new ListTemperatureControllers { SearchString = name, CurrentPage = 0, PageSize = 100 }, context).ConfigureAwait(false);
        var t = listResult.Items.FirstOrDefault(x => System.String.Equals(x.TemperatureController.Name, name, System.StringComparison.OrdinalIgnoreCase));
        return t?.TemperatureController.Id;
    }
}
