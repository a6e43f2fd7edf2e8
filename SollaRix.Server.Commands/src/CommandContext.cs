using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Validation;
using SollaRix.Server.Utils.Server.Database;
using FluentValidation.Results;

namespace SollaRix.Server.Commands;

/// <summary>
/// Thrown after error messages were already copied into the context's Messages, so catchers read
/// the details from the context rather than from this exception.
/// </summary>
public class CommandReasonInContextException : Exception
{
	public CommandReasonInContextException()
	{
	}
}

/// <summary>
/// Context for executing commands
/// </summary>
public class CommandContext<T> : ICommandContext where T : ICommand
{
    /// <summary>
	/// Command
	/// </summary>
	public required T Command { get; init; }
    /// <summary>
    /// Database transaction
    /// </summary>
    public required SharedTransaction Transaction { get; init; }
    /// <summary>
    /// Cancellation token
    /// </summary>
    public required CancellationToken CancellationToken { get; init; }

	/// <summary>
	/// Notifications to be sent to clients
	/// </summary>
	public IList<NotificationObject> Notifications { get; init; } = new List<NotificationObject>();
	/// <summary>
	/// Warning messages from command
	/// </summary>
	public List<ReasonMessage> Messages { get; set; } = new List<ReasonMessage>();

    /// <summary>
    /// Collects warnings from command result. Throws exception if any error is present.
    /// </summary>
    public void CollectWarningsOrThrowOnError(ICommandResult result)
    {
        // A result with no reason or no message list adds nothing and never throws.
        if (result.Reason?.Messages == null)
            return;

        var hasError = false;
        // Every message is copied, warnings and errors alike, before the throw, so the context
        // keeps the full set even when the run fails.
        foreach (var message in result.Reason.Messages)
        {
            Messages.Add(message);
            hasError = hasError || (message.Severity == ValidationErrorEnumeration.Error);
        }

        if (hasError)
            throw new CommandReasonInContextException();
    }

    /// <summary>
    /// The runtime type name, not the generic argument, so a derived command reports its own name.
    /// </summary>
    public string GetCommandName()
    {
        return Command.GetType().Name;
    }
}
