using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Commands;

/// <summary>
/// Runs commands and queries; the child variants reuse the parent's transaction instead of opening
/// one.
/// </summary>
public interface ICommandExecutor
{
	/// <summary>
	/// Chechs if command is handled
	/// </summary>
	bool IsHandled(ICommand command);

	/// <summary>
	/// Executes the command
	/// </summary>
	Task<ICommandResult> ExecuteTypelessAsync(ICommand command, CancellationToken cancellationToken);

    /// <summary>
    /// Executes command
    /// </summary>
    Task<ICommandResult> ExecuteChildCommandAsync<TCommand>(TCommand command, ICommandContext parentContext) where TCommand : ICommand;

	/// <summary>
	/// Chechs if query is handled
	/// </summary>
	bool IsQueryHandled(IQuery query);

	/// <summary>
	/// Executes the query
	/// </summary>
	Task<object> ExecuteTypelessQueryAsync(IQuery query, CancellationToken cancellationToken);

    /// <summary>
    /// Executes the query
    /// </summary>
    Task<TResult> ExecuteQueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken)
        where TQuery : IQuery<TResult>;

    /// <summary>
    /// Executes child query with transaction sharing
    /// </summary>
    Task<TResult> ExecuteChildQueryAsync<TQuery, TResult>(TQuery query, IExecutionContext parentContext)
        where TQuery : IQuery<TResult>;

    /// <summary>
    /// Executes child query with transaction sharing, the result type taken from the query; the handler is found by the query's runtime type
    /// </summary>
    Task<TResult> ExecuteChildQueryAsync<TResult>(IQuery<TResult> query, IExecutionContext parentContext) =>
        (Task<TResult>)typeof(ICommandExecutor).GetMethods()
            .Single(m => m.Name == nameof(ExecuteChildQueryAsync) && m.GetGenericArguments().Length == 2)
            .MakeGenericMethod(query.GetType(), typeof(TResult))
            .Invoke(this, [query, parentContext])!;
}
