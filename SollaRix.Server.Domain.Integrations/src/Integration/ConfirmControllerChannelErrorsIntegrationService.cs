/*
 * Turns an integration request to confirm errors on controller channels into a
 * ConfirmErrorsOnChannelsCommand run as a child command. It rejects an empty channel list and then
 * resolves the controller reference, either taken as a GUID or matched by name over a
 * ListController query. It then resolves each channel reference, matching names against the
 * channel list in that controller's state from a GetController query. Any name that cannot be
 * matched ends the call with a validation failure before the child command is executed.
 */
#nullable enable
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class ConfirmControllerChannelErrorsIntegrationService : ICommandHandler<ConfirmControllerChannelErrorsIntegrationCommand>
{
    private readonly ICommandExecutor _executor;

    public ConfirmControllerChannelErrorsIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<ConfirmControllerChannelErrorsIntegrationCommand> context)
    {
        ConfirmControllerChannelErrorsIntegrationCommand cmd = context.Command;
        // An empty list is rejected before any lookup, so no query runs for such a request.
        if (cmd.ChannelRefs.Length == 0)
            return CommandResult.ValidationFailed(
                "At least one channel reference is required.",
                nameof(ConfirmControllerChannelErrorsIntegrationCommand),
                nameof(ConfirmControllerChannelErrorsIntegrationCommand.ChannelRefs));

        // The controller must be resolved first because channel names are looked up only within
        // that controller's state.
        Guid? controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context)
            .ConfigureAwait(false);
        if (controllerId is null)
            return CommandResult.ValidationFailed(
                "Controller not found.",
                nameof(ConfirmControllerChannelErrorsIntegrationCommand),
                nameof(ConfirmControllerChannelErrorsIntegrationCommand.ControllerRef));

        // Ids are added in the same order as the references. Duplicates are kept, and the capacity
        // equals the number of references.
        var channelIds = new List<Guid>(cmd.ChannelRefs.Length);
        foreach (Ref channelRef in cmd.ChannelRefs)
        {
            switch (channelRef)
            {
                // An IdRef value is used as given, without checking that the channel belongs to
                // the controller.
                case IdRef idRef:
                    channelIds.Add(idRef.Value);
                    break;
                case NameRef nameRef:
                    // Each NameRef issues its own GetController query, so three name references
                    // cause three queries.
                    Guid? resolved = await ResolveChannelIdByNameAsync(
                            controllerId.Value,
                            nameRef.Value,
                            context)
                        .ConfigureAwait(false);
                    // The first unmatched name ends the handler. Ids resolved so far are dropped
                    // and no child command runs.
                    if (resolved is null)
                        return CommandResult.ValidationFailed(
                            $"Channel '{nameRef.Value}' not found.",
                            nameof(ConfirmControllerChannelErrorsIntegrationCommand),
                            nameof(ConfirmControllerChannelErrorsIntegrationCommand.ChannelRefs));
                    channelIds.Add(resolved.Value);
                    break;
                // Ref subtypes other than IdRef and NameRef throw instead of producing a
                // validation result.
                default:
                    throw new NotSupportedException(
                        $"Unsupported reference type: {channelRef.GetType().Name}");
            }
        }

        return await _executor.ExecuteChildCommandAsync(
                new ConfirmErrorsOnChannelsCommand(
                    controllerId.Value,
                    [.. channelIds]),
                context)
            .ConfigureAwait(false);
    }

    private async Task<Guid?> ResolveControllerIdAsync(
        Ref controllerRef,
        IExecutionContext context)
    {
        switch (controllerRef)
        {
            case IdRef idRef:
                return idRef.Value;
            case NameRef nameRef:
                return await ResolveControllerIdByNameAsync(nameRef.Value, context)
                    .ConfigureAwait(false);
            default:
                throw new NotSupportedException(
                    $"Unsupported reference type: {controllerRef.GetType().Name}");
        }
    }

    /// <summary>
    /// Only the first page of up to 100 ListController results is scanned. A controller whose name
    /// matches but lies beyond that page is not found, and an item with null Settings never
    /// matches. The first case-insensitive match wins.
    /// </summary>
    private async Task<Guid?> ResolveControllerIdByNameAsync(string name, IExecutionContext context)
    {
        var pagedList = await _executor.ExecuteChildQueryAsync(
                new ListController
                {
                    SearchString = name,
                    CurrentPage = 0,
                    PageSize = 100
                },
                context)
            .ConfigureAwait(false);
        return pagedList.Items
            .FirstOrDefault(c =>
                string.Equals(
                    c.Settings?.Name,
                    name,
                    StringComparison.OrdinalIgnoreCase))?.Id;
    }

    private async Task<Guid?> ResolveChannelIdByNameAsync(
        Guid controllerId,
        string channelName,
        IExecutionContext context)
    {
        // A null Result, State or Channels in the response all lead to a null id, which the caller
        // reports as "not found".
        var rc = await _executor.ExecuteChildQueryAsync(
                new GetController
                {
                    ControllerId = controllerId
                },
                context)
            .ConfigureAwait(false);

        // The comparison ignores case, so if two channels differ only in case, the one earlier in
        // the list is chosen.
        ChannelDto? channelDto = rc.Result?.State?.Channels?.FirstOrDefault(
                c => string.Equals(c.Name, channelName, StringComparison.OrdinalIgnoreCase));

        return channelDto?.Id;
    }
}
