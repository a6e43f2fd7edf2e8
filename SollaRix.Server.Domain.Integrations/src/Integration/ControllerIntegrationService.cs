/*
 * Answers integration queries about controllers by running controller child queries through the
 * shared command executor and mapping the runtime state into integration DTOs. The list query is
 * forwarded as one paged search. The single query first turns an id or name reference into a
 * controller id, then loads that controller. Both paths use the same mapping, which nests channel,
 * cell and temperature controller data. Mapping throws when required names or tags are missing.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;
using ControllerDtos = SollaRix.Server.Domain.Controllers.Contract.Dtos;

namespace SollaRix.Server.Domain.Integrations.Integration;

/// <summary>
/// Serves list and single-controller queries by reading controller runtime state and reshaping it
/// into integration DTOs.
/// </summary>
public class ControllerIntegrationService : 
    IQueryHandler<ListControllersIntegrationQuery, ListResult<IntegrationControllerDto>>, 
IQueryHandler<GetControllerIntegrationQuery, SingleResult<IntegrationControllerDto>>
{
    /// <summary>
    /// Runs every child query with the incoming context, so both handlers depend on it for all
    /// controller data.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public ControllerIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    public async Task<ListResult<IntegrationControllerDto>> HandleAsync(QueryContext<ListControllersIntegrationQuery> context)
    {
        // With no Page given, this asks for page 0 with 10 items; the search term is forwarded
        // unchanged.
        ListResult<RuntimeControllerStateDto> controllers = await _executor.ExecuteChildQueryAsync(
            new ListController
            {
                SearchString = context.Query.SearchTerm,
                CurrentPage = context.Query.Page?.PageIndex ?? 0,
                PageSize = context.Query.Page?.PageSize ?? 10
            },
            context).ConfigureAwait(false);

        // TotalCount is copied from the controller query rather than counted here. A single
        // controller without a name makes the mapping throw and fails the whole page.
        return new ListResult<IntegrationControllerDto>
        {
            Items = controllers.Items.Select(ToControllerDto).ToArray(),
            TotalCount = controllers.TotalCount
        };
    }

    /// <summary>
    /// Network addresses and channels fall back to empty arrays, but a missing Settings or Name
    /// throws instead of defaulting.
    /// </summary>
    private IntegrationControllerDto ToControllerDto(ControllerDtos.RuntimeControllerStateDto controller)
    {
        // Channels are sorted by name after nulls become empty strings, so unnamed channels come
        // first; a controller with no state gets an empty channel list.
        List<IntegrationControllerChannelDto>? channels = controller.State?.Channels?
            .Select(channel => new IntegrationControllerChannelDto
            {
                Id = channel.Id,
                Name = channel.Name ?? string.Empty,
                Cell = ToCellDto(channel.Cell),
                TemperatureController = ToTemperatureControllerDto(channel.TemperatureController)
            })
            .OrderBy(channel => channel.Name)
            .ToList();
        return new IntegrationControllerDto
        {
            Id = controller.Id,
            Name = controller.Settings?.Name ?? throw new Exception("Controller name cannot be null"),
            NetworkAddresses = controller.Settings?.NetworkAddresses ?? [],
            Channels = channels ?? []
        };
    }

    /// <summary>
    /// Only the id and name are carried over; null input yields no temperature controller entry.
    /// </summary>
    private static IntegrationTemperatureControllerDto? ToTemperatureControllerDto(
        TemperatureControllerInChannelStateDto? tc)
    {
        if (tc == null)
            return null;
        return new IntegrationTemperatureControllerDto
        {
            TemperatureControllerId = tc.TemperatureControllerId,
            TemperatureControllerName = tc.TemperatureControllerName,
        };
    }

    /// <summary>
    /// Gives three outcomes: null, an unassigned cell, or an assignment. The assignment throws when
    /// an id is present but the tag is null.
    /// </summary>
    private static IntegrationControllerTestCellDto? ToCellDto(CellDto? cell)
    {
        if (cell == null)
            return null;

        // A cell with no test cell id still yields a DTO with Assigned set to null, which is
        // different from a null cell meaning no cell data.
        if (cell.TestCellId == null)
        {
            return new IntegrationControllerTestCellDto
            {
                Assigned = null
            };
        }

        return new IntegrationControllerTestCellDto
        {
            Assigned = new IntegrationControllerTestCellAssignmentDto
            {
                Id = cell.TestCellId.Value,
                CellTag = cell.CellTag ?? throw new Exception("Cell tag cannot be null if test cell id is provided"),
                HasPatButton = cell.HasPatButton
            }
        };
    }

    public async Task<SingleResult<IntegrationControllerDto>> HandleAsync(QueryContext<GetControllerIntegrationQuery> context)
    {
        Guid? controllerId = await ResolveControllerIdAsync(context.Query.Ref, context).ConfigureAwait(false);

        // Unknown references give an empty result instead of a validation failure, unlike the
        // command handlers.
        if (controllerId == null)
            return SingleResult<IntegrationControllerDto>.Empty;

        // Result may be null for an id that matches no controller, which the check below turns
        // into an empty result.
        RuntimeControllerStateDto? controller = (await _executor.ExecuteChildQueryAsync(
                new GetController
                {
                    ControllerId = controllerId.Value
                },
                context).ConfigureAwait(false)).Result;

        // A controller whose State or channel list is null gives Empty here, whereas the list path
        // maps the same controller with no channels.
        if (controller?.State?.Channels == null)
        {
            return SingleResult<IntegrationControllerDto>.Empty;
        }

        // Returning the DTO directly relies on an implicit conversion to SingleResult.
        return ToControllerDto(controller);
    }

    private async Task<Guid?> ResolveControllerIdAsync(Ref controllerRef, IExecutionContext context)
    {
        // An id reference is used as given without an existence check. Names need a search, and
        // any other Ref subtype throws NotSupportedException.
        switch (controllerRef)
        {
            case IdRef idRef:
                return idRef.Value;
            case NameRef nameRef:
                return await ResolveControllerIdByNameAsync(nameRef.Value, context).ConfigureAwait(false);
            default:
                throw new NotSupportedException($"Unsupported reference type: {controllerRef.GetType().Name}");
        }
    }

    /// <summary>
    /// Matching is exact but ignores case, and the first match wins. For example, a search for
    /// "Rig-A" that returns "Rig-AB" and "rig-a" resolves to the id of "rig-a". Controllers with no
    /// settings or name never match.
    /// </summary>
    private async Task<Guid?> ResolveControllerIdByNameAsync(string name, IExecutionContext context)
    {
        ListResult<RuntimeControllerStateDto> pagedList = await _executor.ExecuteChildQueryAsync(
            new ListController
            {
                SearchString = name,
                CurrentPage = 0,
                PageSize = 100
            },
            context).ConfigureAwait(false);
        // Only the first 100 search results are checked, so a name match beyond that page resolves
        // to null.
        return pagedList.Items.FirstOrDefault(c => string.Equals(c.Settings?.Name, name, StringComparison.OrdinalIgnoreCase))?.Id;
    }
}
