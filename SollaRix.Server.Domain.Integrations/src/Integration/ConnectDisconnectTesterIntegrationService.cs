/*
 * Handles the integration commands that connect and disconnect a tester, passing each on to the
 * executor as a controller-connection child command. Connect forwards the name and network
 * addresses with a fixed empty controller id and secure connection turned on. Disconnect first
 * turns its controller reference into an id, either a GUID used as given or a case-insensitive
 * name match within the first 100 ListController results. It fails validation when no name
 * matches.
 */
#nullable enable

using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Domain.Integrations.Contract.Commands;
using SollaRix.Server.Domain.Integrations.Contract.References;

namespace SollaRix.Server.Domain.Integrations.Integration;

public class ConnectDisconnectTesterIntegrationService :
    ICommandHandler<ConnectTesterIntegrationCommand>,
    ICommandHandler<DisconnectTesterIntegrationCommand>
{
    private readonly ICommandExecutor _executor;

    public ConnectDisconnectTesterIntegrationService(ICommandExecutor executor)
    {
        _executor = executor;
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<ConnectTesterIntegrationCommand> context)
    {
        var cmd = context.Command;

        // ControllerId is always Guid.Empty and SecureConnection is always true, whatever the
        // request holds. No validation happens here, so the child command's result is returned as
        // is.
        return await _executor.ExecuteChildCommandAsync(
                new ConnectTesterCommand
                {
                    ControllerId = Guid.Empty,
                    Name = cmd.Name,
                    NetworkAddresses = cmd.NetworkAddresses,
                    SecureConnection = true
                },
                context)
            .ConfigureAwait(false);
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<DisconnectTesterIntegrationCommand> context)
    {
        var cmd = context.Command;
        // Only a NameRef with no match yields null; an IdRef always yields its value.
        Guid? controllerId = await ResolveControllerIdAsync(cmd.ControllerRef, context)
            .ConfigureAwait(false);
        if (controllerId is null)
            return CommandResult.ValidationFailed(
                "Controller not found.",
                nameof(DisconnectTesterIntegrationCommand),
                nameof(DisconnectTesterIntegrationCommand.ControllerRef));
        // An IdRef id is passed on without an existence check, so any failure for an unknown id
        // comes from the child command.
        return await _executor.ExecuteChildCommandAsync(
                new DisconnectTesterCommand
                {
                    Id = controllerId.Value
                },
                context)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Ref subtypes other than IdRef and NameRef throw NotSupportedException rather than failing
    /// validation.
    /// </summary>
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
    /// Only the first page of up to 100 results is examined, so a matching controller beyond it
    /// yields null. An item with null Settings never matches, and the first case-insensitive match
    /// is taken.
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
}
