/*
 * Adds client notifications, the command name and child-context creation to the shared execution
 * context.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using SollaRix.Server.Utils.Server.Database;
using System.Collections.Generic;

namespace SollaRix.Server.Commands
{
    public interface ICommandContext : IExecutionContext
	{
        IList<NotificationObject> Notifications { get; }

        string GetCommandName();

        /// <summary>
        /// Creates new child command context
        /// </summary>
        public CommandContext<N> CreateChildCommandFrom<N>(N newCommand) where N : ICommand
        {
            // The child reuses the parent's transaction, token and Notifications list, so its
            // notifications reach the parent; Messages is not passed, so the child starts with an
            // empty list.
            return new CommandContext<N>
            {
                Command = newCommand,
                Transaction = this.Transaction,
                CancellationToken = this.CancellationToken,
                Notifications = Notifications,
            };
        }
    }
}
