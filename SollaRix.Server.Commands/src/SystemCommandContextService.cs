/*
 * Manages the lifetime of contexts for commands started by the system. CreateSystemContext wraps
 * the given source name in a SystemCommand with a fresh transaction. The caller then ends it with
 * ApplySystemCommandChangesAsync, which commits and then sends the collected notifications, or
 * with RollbackSystemCommandChangesAsync, which disposes the transaction without committing.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Commands;

public sealed class SystemCommandContextService : ISystemCommandContextService
{
    private readonly ITransactionFactory _transactionFactory;
    private readonly INotificationService _notificationService;
    private readonly ILogger<SystemCommandContextService> _logger;

    public SystemCommandContextService(ICommandHandlerResolver handlerResolver, ICommandExecutor commandExecutor, 
        ITransactionFactory transactionFactory, ILogger<SystemCommandContextService> logger, INotificationService notificationService)
    {
        _transactionFactory = transactionFactory;
        _logger = logger;
        _notificationService = notificationService;
    }

    public Task RollbackSystemCommandChangesAsync(CommandContext<SystemCommand> context)
    {
        // Changes are discarded by disposing the uncommitted transaction, and this path sends no
        // notifications.
        context.Transaction.Dispose();
        return Task.CompletedTask;
    }

    public async Task ApplySystemCommandChangesAsync(CommandContext<SystemCommand> context)
    {
        context.Transaction.Commit();

        // Notifications go out only after Commit returns, so a failing commit sends none.
        await _notificationService.NotifyNotNullableAsync(context.Notifications).ConfigureAwait(false);
    }

    public CommandContext<SystemCommand> CreateSystemContext(string source, CancellationToken cancellationToken)
    {
        return new CommandContext<SystemCommand>
        {
            Command = new SystemCommand{Name = source},
            Transaction = _transactionFactory.Create(),
            CancellationToken = cancellationToken
        }; 
    }
}
