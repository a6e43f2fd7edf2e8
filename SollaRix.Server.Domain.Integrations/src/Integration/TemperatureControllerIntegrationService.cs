/*
 * Bridges integration-side queries and commands about temperature controllers and their scripts
 * onto the chamber domain's own list queries and create-or-update commands, running each one
 * through the shared executor as a child of the incoming context. Listing maps runtime controllers
 * to a slim id and name shape, keeping only those with manual channel assignment. Both
 * create-or-update handlers first turn a Ref, given by id or by name, into an existing id. A
 * target that is not found is passed on with a null id. The controller handler also needs the
 * script as a full record and returns a validation failure when none is found.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Dtos;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts.Requests;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.Queries;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class TemperatureControllerIntegrationService
    : IQueryHandler<ListTemperatureControllersIntegrationQuery, ListResult<IntegrationAvailableTemperatureControllerDto>>
    , ICommandHandler<CreateOrUpdateTemperatureControllerScriptIntegrationCommand>
    , ICommandHandler<CreateOrUpdateTemperatureControllerIntegrationCommand>
{
    /// <summary>
    /// The only state. Every lookup and write goes through it with the caller's context, so each
    /// runs as a child of the current query or command.
    /// </summary>
    private readonly ICommandExecutor _executor;

    public TemperatureControllerIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    public async Task<ListResult<IntegrationAvailableTemperatureControllerDto>> HandleAsync(
        QueryContext<ListTemperatureControllersIntegrationQuery> context)
    {
        // A missing Page falls back to page index 0 with 10 items. TotalCount comes straight from
        // this query, so it counts every matching controller, not just those on the returned page.
        var result = await _executor.ExecuteChildQueryAsync<ListTemperatureControllers, ListResult<RuntimeTemperatureControllerDto>>(
            new ListTemperatureControllers
            {
                SearchString = context.Query.SearchTerm,
                CurrentPage = context.Query.Page?.PageIndex ?? 0,
                PageSize = context.Query.Page?.PageSize ?? 10,
                OnlyWithManualChannelAssignment = true
            }, context).ConfigureAwait(false);

        return new ListResult<IntegrationAvailableTemperatureControllerDto>
        {
            Items = result.Items.Select(tc => new IntegrationAvailableTemperatureControllerDto
            {
                Id = tc.TemperatureController.Id,
                Name = tc.TemperatureController.Name
            }).ToArray(),
            TotalCount = result.TotalCount
        };
    }

    async Task<ICommandResult> ICommandHandler<CreateOrUpdateTemperatureControllerScriptIntegrationCommand>.HandleAsync(
        CommandContext<CreateOrUpdateTemperatureControllerScriptIntegrationCommand> context)
    {
        var cmd = context.Command;
        // Null when the name matches no script or the Ref is of another kind. An IdRef is passed
        // through without checking that such a script exists.
        var existingId = await ResolveScriptIdAsync(cmd.Ref, context).ConfigureAwait(false);

        return await _executor.ExecuteChildCommandAsync<CreateOrUpdateTemperatureControlScriptCommand>(
            new CreateOrUpdateTemperatureControlScriptCommand
            {
                TemperatureControlScriptId = existingId,
                Name = cmd.Name,
                Description = cmd.Name,
                Lua = cmd.Lua,
                Settings = new TemperatureControllerScriptSettingsDto
                {
                    MinTemperature = -40,
                    MaxTemperature = 100
                }
            }, context).ConfigureAwait(false);
    }

    async Task<ICommandResult> ICommandHandler<CreateOrUpdateTemperatureControllerIntegrationCommand>.HandleAsync(
        CommandContext<CreateOrUpdateTemperatureControllerIntegrationCommand> context)
    {
        var cmd = context.Command;
        var existingId = await ResolveTcIdAsync(cmd.Ref, context).ConfigureAwait(false);
        // The script is needed as a full record, not just an id, because the controller's script
        // reference carries both its id and its name.
        var scriptDto = await ResolveScriptDtoAsync(cmd.ScriptRef, context).ConfigureAwait(false);

        // Nothing is written when the script cannot be resolved. The failure names ScriptRef as
        // the offending field.
        if (scriptDto == null)
        {
            return CommandResult.ValidationFailed("Temperature controller script not found.",
                nameof(CreateOrUpdateTemperatureControllerIntegrationCommand), nameof(cmd.ScriptRef));
        }

        return await _executor.ExecuteChildCommandAsync<CreateOrUpdateTemperatureControllerCommand>(
            new CreateOrUpdateTemperatureControllerCommand
            {
                TemperatureControllerId = existingId,
                Name = cmd.Name,
                Description = cmd.Name,
                Connection = new NetworkTemperatureControllerConnectionDto
                {
                    ConnectionString = cmd.ConnectionString
                },
                TemperatureControlScript = new TemperatureControlScriptReferenceDto
                {
                    TemperatureControlScriptId = scriptDto.Id,
                    TemperatureControlScriptName = scriptDto.Name
                }
            }, context).ConfigureAwait(false);
    }

    /// <summary>
    /// Only IdRef and NameRef are recognised, and any other Ref yields null.
    /// </summary>
    private async Task<Guid?> ResolveScriptIdAsync(Ref scriptRef, IExecutionContext context)
    {
        if (scriptRef is IdRef idRef)
        {
            return idRef.Value;
        }
        if (scriptRef is NameRef nameRef)
        {
            var script = await FindScriptByNameAsync(nameRef.Value, context).ConfigureAwait(false);
            return script?.Id;
        }
        return null;
    }

    private async Task<TemperatureControlScriptDto?> ResolveScriptDtoAsync(Ref scriptRef, IExecutionContext context)
    {
        if (scriptRef is IdRef idRef)
        {
            // Unlike ResolveScriptIdAsync, an id here is checked against a listing. Only the first
            // 1000 scripts returned are searched in memory, so a script outside them resolves to
            // null and leads to the validation failure above.
            var scripts = await _executor.ExecuteChildQueryAsync<ListTemperatureControllerScripts, ListResult<TemperatureControlScriptDto>>(
                new ListTemperatureControllerScripts { PageSize = 1000 }, context).ConfigureAwait(false);
            return scripts.Items.FirstOrDefault(s => s.Id == idRef.Value);
        }
        if (scriptRef is NameRef nameRef)
        {
            return await FindScriptByNameAsync(nameRef.Value, context).ConfigureAwait(false);
        }
        return null;
    }

    private async Task<TemperatureControlScriptDto?> FindScriptByNameAsync(string name, IExecutionContext context)
    {
        // The search string narrows the listing, and the result is then filtered to an exact name,
        // ignoring case. For example, "ramp" matches "Ramp" but not "Ramp2". Only the first 100
        // hits are checked, and on duplicate names the first one wins.
        var scripts = await _executor.ExecuteChildQueryAsync<ListTemperatureControllerScripts, ListResult<TemperatureControlScriptDto>>(
            new ListTemperatureControllerScripts { SearchString = name, PageSize = 100 }, context).ConfigureAwait(false);
        return scripts.Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    private async Task<Guid?> ResolveTcIdAsync(Ref tcRef, IExecutionContext context)
    {
        if (tcRef is IdRef idRef)
        {
            return idRef.Value;
        }
        if (tcRef is NameRef nameRef)
        {
            // Unlike the listing handler, this lookup does not filter on manual channel
            // assignment. A name can therefore resolve to a controller that the list query would
            // not show.
            var list = await _executor.ExecuteChildQueryAsync<ListTemperatureControllers, ListResult<RuntimeTemperatureControllerDto>>(
                new ListTemperatureControllers { SearchString = nameRef.Value, PageSize = 100 }, context).ConfigureAwait(false);
            // Same exact, case-insensitive match as for scripts: the first of up to 100 hits wins,
            // and no match gives a null id.
            var tc = list.Items.FirstOrDefault(t => string.Equals(t.TemperatureController.Name, nameRef.Value, StringComparison.OrdinalIgnoreCase));
            return tc?.TemperatureController.Id;
        }
        return null;
    }
}
