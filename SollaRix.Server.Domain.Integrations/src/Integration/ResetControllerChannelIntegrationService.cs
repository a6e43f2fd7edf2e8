/*
 * Resets channels on one controller, where the controller and each channel are given as either an
 * id or a name. The controller is resolved first because channel name lookups need its id. Each
 * channel reference then becomes an id, and all ids go into a single ResetChannelCommand run as a
 * child command. Any validation failure returns early, before a reset is sent. Unknown reference
 * kinds throw.
 */
#nullable enable

using System;
using System.Threading.Tasks;

using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class ResetControllerChannelIntegrationService : ICommandHandler<ResetControllerChannelIntegrationCommand>
{
    private readonly ICommandExecutor _executor;

    public ResetControllerChannelIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    async Task<ICommandResult> ICommandHandler<ResetControllerChannelIntegrationCommand>.HandleAsync(
        CommandContext<ResetControllerChannelIntegrationCommand> context)
    {
        var cmd = context.Command;

        // An empty list is rejected before any lookup query runs.
        if (cmd.ChannelRefs.Length == 0)
        {
            return CommandResult.ValidationFailed(
                "At least one channel reference is required.",
                nameof(ResetControllerChannelIntegrationCommand),
                nameof(ResetControllerChannelIntegrationCommand.ChannelRefs));
        }

        var controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context).ConfigureAwait(false);
        if (!controllerId.HasValue)
        {
            return CommandResult.ValidationFailed(
                "Controller not found.",
                nameof(ResetControllerChannelIntegrationCommand),
                nameof(ResetControllerChannelIntegrationCommand.ControllerRef));
        }

        // Ids keep the order of ChannelRefs and duplicates are not removed. IdRef values are not
        // checked against the controller here.
        var channelIds = new System.Collections.Generic.List<Guid>();
        foreach (var channelRef in cmd.ChannelRefs)
        {
            switch (channelRef)
            {
                case IdRef id:
                    channelIds.Add(id.Value);
                    break;

                case NameRef nameRef:
                {
                    // Each NameRef issues its own GetController query, so three name references
                    // mean three fetches of the same controller.
                    var resolved = await ResolveChannelIdByNameAsync(
                        controllerId.Value,
                        nameRef.Value,
                        context).ConfigureAwait(false);

                    if (!resolved.HasValue)
                    {
                        // The first unresolved name ends the handler, and ids gathered so far are
                        // dropped without any reset.
                        return CommandResult.ValidationFailed(
                            $"Channel '{nameRef.Value}' not found.",
                            nameof(ResetControllerChannelIntegrationCommand),
                            nameof(ResetControllerChannelIntegrationCommand.ChannelRefs));
                    }

                    channelIds.Add(resolved.Value);
                    break;
                }

                default:
                    // An unknown reference kind is an exception, not a validation result.
                    throw new NotSupportedException($"Unsupported reference type: {channelRef.GetType().Name}");
            }
        }

        // The child command's result is returned unchanged, errors included.
        return await _executor.ExecuteChildCommandAsync(
            new ResetChannelCommand(controllerId.Value, channelIds.ToArray()),
            context).ConfigureAwait(false);
    }

    private async Task<Guid?> ResolveControllerIdAsync(Ref controllerRef, IExecutionContext context)
    {
        switch (controllerRef)
        {
            case IdRef id:
                return id.Value;

            case NameRef nameRef:
                return await ResolveControllerIdByNameAsync(nameRef.Value, context).ConfigureAwait(false);

            default:
                throw new NotSupportedException($"Unsupported reference type: {controllerRef.GetType().Name}");
        }
    }

    private async Task<Guid?> ResolveControllerIdByNameAsync(string name, IExecutionContext context)
    {
        // Only the first page of at most 100 search hits is examined, so a matching controller
        // beyond it is reported as not found.
        var result = await _executor.ExecuteChildQueryAsync<ListController, ListResult<RuntimeControllerStateDto>>(
            new ListController { SearchString = name, CurrentPage = 0, PageSize = 100 },
            context).ConfigureAwait(false);

        // Keeps only an exact name match ignoring case: "pump" matches "Pump" but not "Pump 2". A
        // controller with null Settings never matches, and the first of several equal names wins.
        var match = System.Linq.Enumerable.FirstOrDefault(result.Items, c =>
            string.Equals(c.Settings?.Name, name, StringComparison.OrdinalIgnoreCase));

        return match?.Id;
    }

    private async Task<Guid?> ResolveChannelIdByNameAsync(Guid controllerId, string channelName, IExecutionContext context)
    {
        var result = await _executor.ExecuteChildQueryAsync<GetController, SingleResult<RuntimeControllerStateDto>>(
            new GetController { ControllerId = controllerId },
            context).ConfigureAwait(false);

        // A missing result, state or channel list is treated as not found.
        var channels = result.Result?.State?.Channels;
        if (channels is null) return null;

        // As with controllers, the first channel whose name is equal ignoring case is chosen.
        var match = System.Linq.Enumerable.FirstOrDefault(channels, c =>
            string.Equals(c.Name, channelName, StringComparison.OrdinalIgnoreCase));

        return match?.Id;
    }
}
