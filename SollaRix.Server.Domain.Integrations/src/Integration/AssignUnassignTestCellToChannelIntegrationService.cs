/*
 * Turns integration assign and unassign commands, whose controller, channel and test cell may each
 * be given as an id or a name, into id-based controller commands. These commands run as child
 * commands through the shared executor. Each handler resolves its references in a fixed order and
 * stops at the first one it can't find. It then returns a validation failure naming the property
 * that failed. Id references pass straight through, while name references go to a controller
 * listing query, a single-controller query or the test-cell repository's tag lookup.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Common.CQRS;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Integrations.Integration
{
    /// <summary>
    /// Resolves integration references (id or name) into controller / channel / test-cell ids,
    /// then delegates to the controller child commands. Reference resolution is short-circuited if the
    /// supplied reference is already an id; otherwise it is resolved via the appropriate domain lookup.
    /// </summary>
    public class AssignUnassignTestCellToChannelIntegrationService :
        ICommandHandler<AssignTestCellToChannelIntegrationCommand>,
        ICommandHandler<UnassignTestCellFromChannelIntegrationCommand>
    {
        /// <summary>
        /// Executor used both for the lookup queries and for the final child command, so all of
        /// them run under the caller's context.
        /// </summary>
        private readonly ICommandExecutor _executor;
        private readonly ITestCellRepository _testCellRepository;

        public AssignUnassignTestCellToChannelIntegrationService(
            ICommandExecutor executor,
            ITestCellRepository testCellRepository)
        {
            _executor = executor;
            _testCellRepository = testCellRepository;
        }

        /// <summary>
        /// Explicit interface implementation, so the class can hold two HandleAsync methods and
        /// each is reached only through its own ICommandHandler interface.
        /// </summary>
        async Task<ICommandResult> ICommandHandler<AssignTestCellToChannelIntegrationCommand>.HandleAsync(CommandContext<AssignTestCellToChannelIntegrationCommand> context)
        {
            var cmd = context.Command;

            // The controller must be resolved first because a channel name is looked up inside
            // that controller's runtime state.
            var controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context).ConfigureAwait(false);
            if (controllerId is null)
            {
                return CommandResult.ValidationFailed(
                    "Controller not found.",
                    nameof(AssignTestCellToChannelIntegrationCommand),
                    nameof(AssignTestCellToChannelIntegrationCommand.ControllerRef));
            }

            var channelId = await ResolveChannelIdAsync(controllerId.Value, cmd.ChannelRef, context).ConfigureAwait(false);
            if (channelId is null)
            {
                return CommandResult.ValidationFailed(
                    "Channel not found.",
                    nameof(AssignTestCellToChannelIntegrationCommand),
                    nameof(AssignTestCellToChannelIntegrationCommand.ChannelRef));
            }

            // The test cell is resolved independently of the controller and channel, and only
            // after both have been found.
            var testCellId = await ResolveTestCellIdAsync(cmd.TestCellRef, context).ConfigureAwait(false);
            if (testCellId is null)
            {
                return CommandResult.ValidationFailed(
                    "Test cell not found.",
                    nameof(AssignTestCellToChannelIntegrationCommand),
                    nameof(AssignTestCellToChannelIntegrationCommand.TestCellRef));
            }

            // The child command's result is returned as is, so any failure from the controller
            // domain reaches the caller unchanged.
            return await _executor.ExecuteChildCommandAsync<AssignTestCellToChannelCommand>(new AssignTestCellToChannelCommand
            {
                ControllerId = controllerId.Value,
                ChannelId = channelId.Value,
                TestCellId = testCellId.Value
            }, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Same resolution chain as the assign handler but without the test cell, since unassigning
        /// needs only the controller and channel ids.
        /// </summary>
        async Task<ICommandResult> ICommandHandler<UnassignTestCellFromChannelIntegrationCommand>.HandleAsync(CommandContext<UnassignTestCellFromChannelIntegrationCommand> context)
        {
            var cmd = context.Command;

            var controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context).ConfigureAwait(false);
            if (controllerId is null)
            {
                return CommandResult.ValidationFailed(
                    "Controller not found.",
                    nameof(UnassignTestCellFromChannelIntegrationCommand),
                    nameof(UnassignTestCellFromChannelIntegrationCommand.ControllerRef));
            }

            var channelId = await ResolveChannelIdAsync(controllerId.Value, cmd.ChannelRef, context).ConfigureAwait(false);
            if (channelId is null)
            {
                return CommandResult.ValidationFailed(
                    "Channel not found.",
                    nameof(UnassignTestCellFromChannelIntegrationCommand),
                    nameof(UnassignTestCellFromChannelIntegrationCommand.ChannelRef));
            }

            // Only ids go into the child command, so both references must already be resolved
            // before this point.
            return await _executor.ExecuteChildCommandAsync<UnassignTestCellFromChannelCommand>(new UnassignTestCellFromChannelCommand
            {
                ControllerId = controllerId.Value,
                ChannelId = channelId.Value
            }, context).ConfigureAwait(false);
        }

        // ----------------------------------------------------------------
        // Reference resolution
        // ----------------------------------------------------------------

        private async Task<System.Guid?> ResolveControllerIdAsync(Ref controllerRef, IExecutionContext context)
        {
            // An IdRef is returned without any lookup. Any Ref subtype other than IdRef or NameRef
            // throws NotSupportedException rather than producing a validation failure.
            switch (controllerRef)
            {
                case IdRef idRef:
                    return idRef.Value;
                case NameRef nameRef:
                    return await ResolveControllerIdByNameAsync(nameRef.Value, context).ConfigureAwait(false);
                default:
                    throw new System.NotSupportedException($"Unsupported reference type: {controllerRef.GetType().Name}");
            }
        }

        private async Task<System.Guid?> ResolveControllerIdByNameAsync(string name, IExecutionContext context)
        {
            // Search the controller listing and do a case-insensitive equality match against the
            // settings' Name field.
            var search = new ListController
            {
                SearchString = name,
                CurrentPage = 0,
                PageSize = 100
            };
            // Only page 0 with up to 100 items is fetched. An exact name match must therefore
            // appear among those first 100 search hits to be found.
            var lookup = await _executor.ExecuteChildQueryAsync<ListController, ListResult<RuntimeControllerStateDto>>(search, context).ConfigureAwait(false);
            // Items with null Settings compare as a null name and never match a non-null name. No
            // match yields null, which the handlers report as Controller not found.
            return lookup.Items
                .FirstOrDefault(c => string.Equals(c.Settings?.Name, name, System.StringComparison.OrdinalIgnoreCase))?.Id;
        }

        private async Task<System.Guid?> ResolveChannelIdAsync(System.Guid controllerId, Ref channelRef, IExecutionContext context)
        {
            // An IdRef returns before the controller query runs, so the controller id plays no
            // part in that case.
            if (channelRef is IdRef idRef)
                return idRef.Value;

            // Channel names live in the controller's runtime state, so the whole controller is
            // fetched to read its channel list.
            var lookup = await _executor
                .ExecuteChildQueryAsync<GetController, SingleResult<RuntimeControllerStateDto>>(
                    new GetController { ControllerId = controllerId }, context)
                .ConfigureAwait(false);
            // A missing controller result, missing state or missing channel list all give null,
            // which the handlers report as Channel not found.
            var channels = lookup.Result?.State?.Channels;
            if (channels is null)
                return null;

            switch (channelRef)
            {
                case NameRef nameRef:
                {
                    // If several channels share a name ignoring case, the first one in list order
                    // is returned. For example, channels "ch1" and "CH1" both match "Ch1", and
                    // "ch1" wins if it comes first.
                    var channel = channels.FirstOrDefault(c => string.Equals(c.Name, nameRef.Value, System.StringComparison.OrdinalIgnoreCase));
                    return channel?.Id;
                }
                default:
                    // Any other Ref subtype throws only after the controller query has already
                    // run.
                    throw new System.NotSupportedException($"Unsupported reference type: {channelRef.GetType().Name}");
            }
        }

        /// <summary>
        /// Takes ICommandContext rather than IExecutionContext because the repository call needs
        /// the command's Transaction.
        /// </summary>
        private async Task<System.Guid?> ResolveTestCellIdAsync(Ref testCellRef, ICommandContext context)
        {
            switch (testCellRef)
            {
                case IdRef idRef:
                    return idRef.Value;
                case NameRef nameRef:
                {
                    // A test-cell name is matched as a tag. The repository is asked for test cells
                    // carrying that single tag, inside the current command's transaction.
                    var matches = await _testCellRepository
                        .LoadTestCellsByTagsAsync(new[] { nameRef.Value }, context.Transaction)
                        .ConfigureAwait(false);
                    // When several test cells carry the tag, the first one returned is used; when
                    // none do, the result is null.
                    return matches.FirstOrDefault()?.Id;
                }
                default:
                    throw new System.NotSupportedException($"Unsupported reference type: {testCellRef.GetType().Name}");
            }
        }
    }
}
