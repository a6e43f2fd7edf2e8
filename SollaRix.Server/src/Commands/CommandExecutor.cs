/*
 * Runs commands and queries by resolving a handler for each request type, wrapping the request in
 * a context, and settling the database transaction afterwards. A top-level command gets a new
 * write transaction that is committed only if its handler succeeds. After the commit,
 * notifications are sent, accepted results queue background work, and context messages are folded
 * into the result. Child commands and child queries run inside their parent's transaction and
 * leave committing to the parent. A top-level query commits its own read transaction, and untyped
 * entry points map runtime request types onto the generic methods.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace SollaRix.Server.Commands;

/// <summary>
/// The only state that changes after construction is the query executor cache, which is a
/// ConcurrentDictionary. Every request otherwise gets its own newly built context object.
/// </summary>
[GenerateCommandExecutor]
public sealed class CommandExecutor : ICommandExecutor
{
	/// <summary>
	/// Looks up command handlers by command type. A null answer makes both command execute paths
	/// throw NotSupportedException.
	/// </summary>
	private readonly ICommandHandlerResolver _handlerResolver;
	/// <summary>
	/// A separate resolver for query handlers, keyed by query type and result type. IsQueryHandled
	/// also asks it.
	/// </summary>
	private readonly IQueryHandlerResolver _queryHandlerResolver;
	/// <summary>
	/// Create supplies the write transaction for a top-level command and CreateRead the transaction
	/// for a top-level query. The child methods never touch the factory.
	/// </summary>
	private readonly ITransactionFactory _transactionFactory;
	/// <summary>
	/// Receives a context's notifications only after a top-level command has committed.
	/// </summary>
	private readonly INotificationService _notificationService;
	/// <summary>
	/// Receives a DelayedBackgroundOperation for each AcceptedCommandResult that comes back from a
	/// committed top-level command.
	/// </summary>
	private readonly IBackgroundJobScheduler _backgroundJobScheduler;
	private readonly ILogger<CommandExecutor> _logger;

	/// <summary>
	/// Stores the services without any checks. A missing dependency therefore shows up as an
	/// exception at the first call that uses it.
	/// </summary>
	public CommandExecutor(ICommandHandlerResolver handlerResolver, IQueryHandlerResolver queryHandlerResolver, ITransactionFactory transactionFactory, INotificationService notificationService, IBackgroundJobScheduler backgroundJobScheduler, ILogger<CommandExecutor> logger)
	{
		_handlerResolver = handlerResolver;
		_queryHandlerResolver = queryHandlerResolver;
		_transactionFactory = transactionFactory;
		_notificationService = notificationService;
		_backgroundJobScheduler = backgroundJobScheduler;
		_logger = logger;
	}

	/// <summary>
	/// Runs a command from inside another handler without creating or committing a transaction. The
	/// child's changes are committed or rolled back together with the parent's by the top-level
	/// ExecuteAsync. Failures come back as results naming the parent, and handler exceptions become
	/// failed results instead of being logged as errors. A missing handler still throws.
	/// </summary>
	public async Task<ICommandResult> ExecuteChildCommandAsync<TCommand>(TCommand command, ICommandContext parentContext) where TCommand : ICommand
	{
		// The command name comes from the static type TCommand and the parent name from the parent
		// context. Both pass through ToSwaggerName, so the log uses the API-facing names.
		_logger.LogInformation("Executing child command {CommandName} of {ParentCommandName}", typeof(TCommand).ToSwaggerName(), parentContext.GetCommandName().ToSwaggerName());
		// The handler is resolved before the context is built. A missing handler therefore throws
		// NotSupportedException straight to the calling handler instead of becoming a failed
		// result.
		ICommandHandler<TCommand>? handler = _handlerResolver.ResolveHandler<TCommand>();
		if (handler == null)
		{
			throw new NotSupportedException("Did not find handler for " + command.GetType().Name);
		}
		// The child gets a fresh context with its own Messages but the parent's Transaction,
		// CancellationToken and Notifications. It cannot commit separately, and cancelling the
		// parent's token also cancels it.
		CommandContext<TCommand> context = new CommandContext<TCommand>
		{
			Command = command,
			Transaction = parentContext.Transaction,
			CancellationToken = parentContext.CancellationToken,
			Notifications = parentContext.Notifications
		};
		try
		{
			// ConfigureAwait(false) keeps the continuation off any captured synchronization
			// context, as with every await in this class.
			ICommandResult? r = await handler.HandleAsync(context).ConfigureAwait(false);
			// Only a failure that carries a Reason is rewrapped. A failed result with a null
			// Reason, a successful result, or a null result is returned exactly as the handler
			// gave it.
			if (r is { HasError: true, Reason: not null })
			{
				// Example: a child DeleteScriptCommand failing under a parent whose GetCommandName
				// is X returns "DeleteScriptCommand failed as child of X" followed by the child's
				// reason messages. This path uses the plain type names, not the human-readable
				// form used below.
				return CommandResult.Fail(command.GetType().Name + " failed as child of " + parentContext.GetCommandName(), r.Reason.Messages);
			}
			return r;
		}
		catch (CommandReasonInContextException)
		{
			// The exception object itself is not used. The reasons were recorded in the child
			// context's Messages before the throw, so those messages become the failure, under a
			// readable summary naming the child and the parent.
			return CommandResult.Fail(command.GetType().Name.ToHumanReadableQueryCommandName() + " failed as child of " + parentContext.GetCommandName().ToHumanReadableQueryCommandName(), context.Messages.ToArray());
		}
		catch (Exception ex)
		{
			// Catches every other exception, including an OperationCanceledException from the
			// shared token, and turns it into a failed result rather than rethrowing. The parent
			// handler decides what to do with it.
			var task = command.GetType().Name.ToHumanReadableQueryCommandName() + " failed as child of " + parentContext.GetCommandName().ToHumanReadableQueryCommandName() + " with an exception";

			// The summary string serves as the task text when converting the exception into reason
			// messages.
			ReasonMessage[] reason = ex.GetExceptionReason(task).Messages;
			// The exception's messages come first, followed by any messages the child recorded in
			// its context before the exception occurred.
			return CommandResult.Fail(reason.Concat(context.Messages).ToArray());
		}
	}

	/// <summary>
	/// Runs a top-level query in a read transaction of its own. Unlike commands, failures are not
	/// converted into results: the exception is logged and rethrown to the caller.
	/// </summary>
	public async Task<TResult> ExecuteQueryAsync<TQuery, TResult>(TQuery query, CancellationToken cancellationToken) where TQuery : IQuery<TResult>
	{
		// The handler is resolved outside the try block. A missing handler therefore throws
		// NotSupportedException without producing an error log entry.
		IQueryHandler<TQuery, TResult>? handler = _queryHandlerResolver.ResolveHandler<TQuery, TResult>();
		if (handler == null)
		{
			throw new NotSupportedException("Did not find query handler for " + query.GetType().Name);
		}
		// The using declaration inside the try disposes the read transaction whenever the block is
		// left, by return or by exception, before the catch block logs.
		try
		{
			using SharedTransaction transaction = _transactionFactory.CreateRead();
			QueryContext<TQuery> context = new QueryContext<TQuery>
			{
				Query = query,
				Transaction = transaction,
				CancellationToken = cancellationToken
			};
			TResult val = await handler.HandleAsync(context).ConfigureAwait(continueOnCapturedContext: false);
			// Commit is reached only when the handler finished without throwing. A throw skips it,
			// and the transaction is only disposed.
			transaction.Commit();
			return val;
		}
		catch (Exception ex)
		{
			// Logs the runtime type name of the query.
			_logger.LogError(ex, "Failed executing query {QueryName} in command executor", query.GetType().Name);
			// A bare throw rethrows the same exception object and keeps its original stack trace.
			throw;
		}
	}

	/// <summary>
	/// Runs a query from inside another handler, reusing the parent's transaction and cancellation
	/// token. Nothing here commits, disposes, logs or catches: the parent owns the transaction, and
	/// any handler exception reaches the caller unchanged.
	/// </summary>
	public async Task<TResult> ExecuteChildQueryAsync<TQuery, TResult>(TQuery query, IExecutionContext parentContext) where TQuery : IQuery<TResult>
	{
		// Same lookup as ExecuteQueryAsync, with the same NotSupportedException when no handler is
		// found.
		IQueryHandler<TQuery, TResult>? handler = _queryHandlerResolver.ResolveHandler<TQuery, TResult>();
		if (handler == null)
		{
			throw new NotSupportedException("Did not find query handler for " + query.GetType().Name);
		}
		QueryContext<TQuery> context = new QueryContext<TQuery>
		{
			Query = query,
			Transaction = parentContext.Transaction,
			CancellationToken = parentContext.CancellationToken
		};
		return await handler.HandleAsync(context).ConfigureAwait(continueOnCapturedContext: false);
	}

	/// <summary>
	/// Asks the query resolver. This differs from IsHandled for commands, which answers from a
	/// fixed list of types.
	/// </summary>
	public bool IsQueryHandled(IQuery query)
	{
		return _queryHandlerResolver.IsHandled(query);
	}

	/// <summary>
	/// Caches one untyped executor delegate per concrete query type, so the reflection in
	/// CreateTypelessQueryExecutor runs once per type for the lifetime of this instance. Each
	/// delegate captures this instance.
	/// </summary>
	private readonly ConcurrentDictionary<Type, Func<object, CancellationToken, Task<object?>>> _typelessQueryExecutors = new();

	/// <summary>
	/// Lets a caller that only holds an IQuery run it through ExecuteQueryAsync with the correct
	/// generic arguments. The result comes back as object?.
	/// </summary>
	public Task<object?> ExecuteTypelessQueryAsync(IQuery query, CancellationToken cancellationToken)
	{
		// GetOrAdd may call the factory more than once if two threads meet a new query type at the
		// same time. Only one delegate is stored, and any extra one built is equivalent to it.
		var executor = _typelessQueryExecutors.GetOrAdd(query.GetType(), CreateTypelessQueryExecutor);
		return executor(query, cancellationToken);
	}

	/// <summary>
	/// Builds the delegate from the query's runtime type. It finds the IQuery&lt;TResult&gt;
	/// interface, takes TResult from it, and closes WrapTypelessQueryAsync over both types. First
	/// throws InvalidOperationException if the type implements no IQuery&lt;&gt; at all. If it
	/// implements several, whichever one GetInterfaces lists first is used, and that order is not
	/// specified.
	/// </summary>
	private Func<object, CancellationToken, Task<object?>> CreateTypelessQueryExecutor(Type queryType)
	{
		// Find the IQuery<TResult> interface
		var queryInterface = queryType.GetInterfaces()
			.First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>));
		// Generic argument 0 is TResult. Example: a query class implementing IQuery<int> leads to
		// WrapTypelessQueryAsync<ThatQuery, int>.
		var resultType = queryInterface.GetGenericArguments()[0];

		// The private method is looked up by name with the NonPublic and Instance flags. If it is
		// renamed or made static, GetMethod returns null and MakeGenericMethod fails at runtime
		// rather than at compile time.
		var wrapMethod = typeof(CommandExecutor)
			.GetMethod(nameof(WrapTypelessQueryAsync), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
			.MakeGenericMethod(queryType, resultType);

		// Invoke runs the closed method on this instance with the boxed query and token. Because
		// WrapTypelessQueryAsync is async, its exceptions end up in the returned task instead of
		// being thrown from Invoke. The cast matches the method's declared Task<object?> return
		// type.
		return (query, ct) => (Task<object?>)wrapMethod.Invoke(this, [query, ct])!;
	}

	/// <summary>
	/// Casts the object back to TQuery, runs the typed ExecuteQueryAsync, and returns the TResult
	/// as object?. A value-type result such as an int is boxed on the way out.
	/// </summary>
	private async Task<object?> WrapTypelessQueryAsync<TQuery, TResult>(object query, CancellationToken ct)
			where TQuery : IQuery<TResult>
	{
		return await ExecuteQueryAsync<TQuery, TResult>((TQuery)query, ct).ConfigureAwait(false);
	}

	/// <summary>
	/// Entry point for a top-level command. It resolves the handler, opens a write transaction, and
	/// passes both to the overload below, which owns the transaction from then on. The log uses the
	/// static type TCommand; for calls from ExecuteTypelessAsync that is the type of the matching
	/// switch arm.
	/// </summary>
	public async Task<ICommandResult> ExecuteAsync<TCommand>(TCommand command, CancellationToken cancellationToken) where TCommand : ICommand
	{
		_logger.LogInformation("Executing command {CommandName}", typeof(TCommand).ToSwaggerName());
		// The handler is resolved before the transaction is created. A missing handler throws
		// NotSupportedException to the caller without opening a transaction, and it is the one
		// failure here not returned as a failed result.
		ICommandHandler<TCommand>? handler = _handlerResolver.ResolveHandler<TCommand>();
		if (handler == null)
		{
			throw new NotSupportedException("Did not find handler for " + command.GetType().Name);
		}
		// This method does not dispose the transaction. The overload disposes it on every failure
		// branch and commits it on success.
		SharedTransaction transaction = _transactionFactory.Create();
		CommandContext<TCommand> context = new CommandContext<TCommand>
		{
			Command = command,
			Transaction = transaction,
			CancellationToken = cancellationToken
		};
		return await ExecuteAsync(handler, context).ConfigureAwait(false);
	}

	/// <summary>
	/// Runs a handler against a prepared context and settles the transaction: it disposes without
	/// commit on failure and commits on success, then post-processes the result. Every exception
	/// from the handler or from Commit is logged and becomes a failed result, including
	/// OperationCanceledException. Exceptions from sending notifications or from the result switch
	/// reach the caller after the commit.
	/// </summary>
	public async Task<ICommandResult> ExecuteAsync<TCommand>(ICommandHandler<TCommand> handler, CommandContext<TCommand> context) where TCommand : ICommand
	{
		// Declared outside the try block so the handler's result is still available to the steps
		// that follow the commit.
		ICommandResult? result;
		try
		{
			result = await handler.HandleAsync(context).ConfigureAwait(continueOnCapturedContext: false);
			// A failed result skips the commit and is returned as is. No notifications are sent,
			// nothing is queued, and context messages are not merged into it.
			if (result.HasError)
			{
				// Disposing without calling Commit is the rollback path used on every failure
				// branch.
				context.Transaction.Dispose();
				return result;
			}
			// Commit sits inside the try block, so a commit that throws is handled by the catch
			// blocks just like a handler failure.
			context.Transaction.Commit();
		}
		catch (CommandReasonInContextException)
		{
			// This exception only signals that reasons were collected in the context. Those
			// messages are logged joined by commas and returned as the failed result.
			context.Transaction.Dispose();
			_logger.LogError("Failed executing command {CommandName}: {Messages}", typeof(TCommand).ToSwaggerName(), context.Messages.Select((ReasonMessage m) => m.ToString()).JoinByComma());
			return CommandResult.Fail(context.Messages.ToArray());
		}
		catch (Exception ex)
		{
			// Any other exception is logged with its stack trace and returned as a failed result
			// instead of propagating.
			context.Transaction.Dispose();
			_logger.LogError(ex, "Failed executing command {CommandName}", typeof(TCommand).ToSwaggerName());
			return CommandResult.Fail(ex, "Failed executing command in command executor");
		}
		// Runs only after a successful commit, so notifications are never sent for rolled-back
		// changes. It sits outside the try block: if it throws, the changes stay committed and the
		// exception reaches the caller.
		await _notificationService.NotifyNotNullableAsync(context.Notifications).ConfigureAwait(false);
		// Arms are tested in order, so accepted and entity results are picked out before the
		// general CommandResult check in the default arm. Each kind ends by folding the context
		// messages into the returned result when the result has no Reason of its own.
		switch (result)
		{
			case AcceptedCommandResult acceptedCommandResult:
				{
					// The result's Operation is wrapped here and queued only now, after the commit
					// and the notifications, so it is queued once the command's changes are
					// stored.
					DelayedBackgroundOperation operation = new DelayedBackgroundOperation(acceptedCommandResult.Operation);
					_backgroundJobScheduler.Queue(operation);
					// Warnings collected in the context go with the accepted result, as with the
					// results below.
					if (acceptedCommandResult.Reason == null && context.Messages.Count > 0)
					{
						// Example: an accepted result with no Reason and two context warnings
						// comes back as a new AcceptedCommandResult with the same Operation and a
						// Reason holding those two warnings.
						return new AcceptedCommandResult { Operation = acceptedCommandResult.Operation, Reason = new Reason(context.Messages.ToArray()) };
					}
					// If the handler already set a Reason, or the context has no messages, the
					// original result is returned and any context messages are left out.
					return result;
				}
			// Entity results leave the switch here and are merged after it, where their EntityId
			// is carried over.
			case EntityCommandResult entityCommandResult:
				break;
			default:
				// Any other result must be a CommandResult. The replacement built below is a new
				// plain CommandResult that holds only the context messages as its Reason.
				if (result is CommandResult commandResult)
				{
					if ((result is null or { Reason: null }) && context.Messages.Count > 0)
					{
						return new CommandResult
						{
							Reason = new Reason(context.Messages.ToArray())
						};
					}
					return result;
				}
				// A result of any other ICommandResult type is rejected only after the commit and
				// the notifications. The caller sees an exception even though the changes were
				// stored.
				throw new NotSupportedException("Result type " + result.GetType().Name + " not supported in command executor");
		}
		// Only an EntityCommandResult reaches this point. Example: EntityId 7 with a null Reason
		// and one context warning becomes a new EntityCommandResult with EntityId 7 and a Reason
		// holding that warning.
		if ((result is null or { Reason: null }) && context.Messages.Count > 0)
		{
			EntityCommandResult entityCommandResult = (EntityCommandResult)result;
			return new EntityCommandResult
			{
				EntityId = entityCommandResult.EntityId,
				Reason = new Reason(context.Messages.ToArray())
			};
		}
		// If a Reason was already set or the context has no messages, the original entity result
		// is returned unchanged.
		return result;
	}

	/// <summary>
	/// Dispatches an untyped command to ExecuteAsync&lt;T&gt; by matching its runtime type against
	/// a fixed list of concrete command types. In each arm the generic argument is that arm's type,
	/// and that type selects the handler. Arms are tried top to bottom, so a subclass of a listed
	/// type runs as the first listed base it matches. An unlisted type throws
	/// InvalidOperationException, and a listed type with no resolver handler throws
	/// NotSupportedException.
	/// </summary>
	public async Task<ICommandResult> ExecuteTypelessAsync(ICommand command, CancellationToken cancellationToken)
	{
		// Every arm starts a top-level command with its own write transaction and the caller's
		// token. None of them runs as a child of another command.
		return command switch
		{
			Domain.Chambers.Contract.TemperatureControllers.Requests.CreateOrUpdateTemperatureControllerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Chambers.Contract.TemperatureControllers.Requests.DeleteTemperatureControllerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Chambers.Contract.TemperatureControllers.Requests.TemperatureControllerSetTemperatureSetPointCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.CreateOrUpdateTemperatureControlScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.DeleteChamberControlScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.DuplicateTemperatureControllerScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.AssignTemperatureControllerToChannelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.AssignTestCellToChannelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.CheckIsPasswordValidForUpdateOfControllerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.ConfirmErrorsOnChannelsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.ResetChannelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.SetBuildInChamberTemperatureCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.UnassignDeletedTemperatureControllerFromChannelsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.UnassignTemperatureControllerFromChannelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.UnassignTestCellFromChannelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.UpdateControllerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Commands.UpdatePatTesterSettingsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Connections.Commands.ConnectTesterCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Connections.Commands.DisconnectTesterCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Connections.Commands.RenewPatTesterCertificateTrustCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Connections.Commands.TryDecoupleTesterCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Discovery.Queries.DecoupleTesterCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Controllers.Contract.Discovery.Queries.SearchTesterCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.ExecuteLuaDuringScriptExecutionCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.PauseExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.AddBestEffortExperimentCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.AddExperimentCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.DeleteExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.DuplicateExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.ResumeExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.StartExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.StopExperiment2Command c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Experiments.Contract.StopExperimentCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.AddExperimentCellIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.AssignTemperatureControllerToChannelIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.AssignTestCellToChannelIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ConfirmControllerChannelErrorsIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ConnectTesterIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.CreateOrUpdateExperimentIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.CreateOrUpdateGroupIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.CreateOrUpdateTemperatureControllerIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.CreateOrUpdateTemperatureControllerScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.CreateOrUpdateTestCellIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteExperimentCellGroupIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteExperimentIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteExperimentScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteExportFoldersIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteScriptExecutionIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DeleteTestCellIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DisconnectTesterIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DuplicateExperimentIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.DuplicateScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ImportScriptExecutionIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ImportScriptExecutionOutputFileIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ImportScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.MoveExperimentScriptToPositionIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.ResetControllerChannelIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.RestartSingleExecutableIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.SetExperimentScriptStartTemperatureIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.StartSingleExecutableIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.StopSingleExecutableIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.UnassignTemperatureControllerFromChannelIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.UnassignTestCellFromChannelIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Integrations.Contract.Commands.UpdateScriptIntegrationCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataCollectors.RetryPatTesterDataImport c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.CreateOrUpdateDataViewChartCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.CreateOrUpdateDataViewSourceCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.DataViewChartDuplicateCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.DataViewChartsDeleteCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.DeleteDataViewsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.Requests.ApplyAsTemplateToChartsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.Requests.MoveChartBelowCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.Requests.MoveChartCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.Requests.SetChartUnitFormatCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.DataViews.UpdateDataViewSlotStylesCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Outputs.ConfirmScriptExecutionErrorsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Outputs.ReexportScriptExecutionsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Outputs.RestartScriptExecutionsCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Outputs.SaveScreenshotCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Templates.Requests.CreateOrUpdateChartsTemplateCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Templates.Requests.DeleteChartsTemplatesCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Measurements.Contract.Templates.Requests.SetAsDefaultChartsTemplateCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Scripts.Contract.Requests.CreateOrUpdateScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Scripts.Contract.Requests.DeleteScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Scripts.Contract.Requests.DuplicateScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Scripts.Contract.Requests.ImportScriptCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Backup.BackupDatabaseCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Backup.RestoreDatabaseCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Certificates.ApplyCertificateFromCertificateStore c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Certificates.GenerateCertificate c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Certificates.UploadCertificate c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Databases.VacuumDatabaseCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Exports.ArchiveExperiment c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Exports.DeleteExperimentExport c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Exports.ZipExperimentForDownload c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Logs.SetLogLevelCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Resets.FactoryResetCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Systems.ServerRestartCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Updates.AutomaticUpdateCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.Systems.Contract.Updates.CheckAutomaticUpdatePossibleCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateElectrodeCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateElectrolyteCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateInsulationSleeveCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateLowerPlungerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateMaterialCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateSealingRingCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateTestCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.CreateOrUpdateUpperPlungerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteElectrodeCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteElectrolyteCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteInsulationSleeveCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteLowerPlungerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteMaterialCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteSealingRingCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteTestCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DeleteUpperPlungerCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			Domain.TestCells.Contract.Requests.DisassembleTestCellCommand c => await ExecuteAsync(c, cancellationToken).ConfigureAwait(false),
			_ => throw new InvalidOperationException($"No handler found for command {command.GetType().FullName}"),
		};
	}

	/// <summary>
	/// Answers by pattern matching on a list of concrete types, not by asking the command handler
	/// resolver. A listed type returns true even if no handler is registered, and subclasses of
	/// listed types also return true. A type matched here but not in ExecuteTypelessAsync would
	/// return true yet throw InvalidOperationException when executed, so both lists must change
	/// together.
	/// </summary>
	public bool IsHandled(ICommand command)
	{
		// A null command matches none of the type patterns, so it falls to the discard arm and
		// returns false.
		return command switch
		{
			Domain.Chambers.Contract.TemperatureControllers.Requests.CreateOrUpdateTemperatureControllerCommand => true,
			Domain.Chambers.Contract.TemperatureControllers.Requests.DeleteTemperatureControllerCommand => true,
			Domain.Chambers.Contract.TemperatureControllers.Requests.TemperatureControllerSetTemperatureSetPointCommand => true,
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.CreateOrUpdateTemperatureControlScriptCommand => true,
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.DeleteChamberControlScriptCommand => true,
			Domain.Chambers.Contract.TemperatureControllerScripts.Requests.DuplicateTemperatureControllerScriptCommand => true,
			Domain.Controllers.Contract.Commands.AssignTemperatureControllerToChannelCommand => true,
			Domain.Controllers.Contract.Commands.AssignTestCellToChannelCommand => true,
			Domain.Controllers.Contract.Commands.CheckIsPasswordValidForUpdateOfControllerCommand => true,
			Domain.Controllers.Contract.Commands.ConfirmErrorsOnChannelsCommand => true,
			Domain.Controllers.Contract.Commands.ResetChannelCommand => true,
			Domain.Controllers.Contract.Commands.SetBuildInChamberTemperatureCommand => true,
			Domain.Controllers.Contract.Commands.UnassignDeletedTemperatureControllerFromChannelsCommand => true,
			Domain.Controllers.Contract.Commands.UnassignTemperatureControllerFromChannelCommand => true,
			Domain.Controllers.Contract.Commands.UnassignTestCellFromChannelCommand => true,
			Domain.Controllers.Contract.Commands.UpdateControllerCommand => true,
			Domain.Controllers.Contract.Commands.UpdatePatTesterSettingsCommand => true,
			Domain.Controllers.Contract.Connections.Commands.ConnectTesterCommand => true,
			Domain.Controllers.Contract.Connections.Commands.DisconnectTesterCommand => true,
			Domain.Controllers.Contract.Connections.Commands.RenewPatTesterCertificateTrustCommand => true,
			Domain.Controllers.Contract.Connections.Commands.TryDecoupleTesterCommand => true,
			Domain.Controllers.Contract.Discovery.Queries.DecoupleTesterCommand => true,
			Domain.Controllers.Contract.Discovery.Queries.SearchTesterCommand => true,
			Domain.Experiments.Contract.ExecuteLuaDuringScriptExecutionCommand => true,
			Domain.Experiments.Contract.PauseExperimentCommand => true,
			Domain.Experiments.Contract.Requests.AddBestEffortExperimentCellCommand => true,
			Domain.Experiments.Contract.Requests.AddExperimentCellCommand => true,
			Domain.Experiments.Contract.Requests.ChangeExperimentCellsCompositionCommand => true,
			Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCellGroupCommand => true,
			Domain.Experiments.Contract.Requests.CreateOrUpdateExperimentCommand => true,
			Domain.Experiments.Contract.Requests.DeleteExperimentCellGroupCommand => true,
			Domain.Experiments.Contract.Requests.DeleteExperimentCommand => true,
			Domain.Experiments.Contract.Requests.DeleteExperimentScriptCommand => true,
			Domain.Experiments.Contract.Requests.DuplicateExperimentCellGroupCommand => true,
			Domain.Experiments.Contract.Requests.DuplicateExperimentCommand => true,
			Domain.Experiments.Contract.Requests.FreeExperimentCellEarlyCommand => true,
			Domain.Experiments.Contract.Requests.MoveExperimentScriptDownCommand => true,
			Domain.Experiments.Contract.Requests.MoveExperimentScriptUpCommand => true,
			Domain.Experiments.Contract.Requests.RemoveExperimentCellCommand => true,
			Domain.Experiments.Contract.Requests.SetExperimentScriptStartTemperatureCommand => true,
			Domain.Experiments.Contract.ResumeExperimentCommand => true,
			Domain.Experiments.Contract.StartExperimentCommand => true,
			Domain.Experiments.Contract.StopExperiment2Command => true,
			Domain.Experiments.Contract.StopExperimentCommand => true,
			Domain.Integrations.Contract.Commands.AddExperimentCellIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.AssignTemperatureControllerToChannelIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.AssignTestCellToChannelIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ConfirmControllerChannelErrorsIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ConnectTesterIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.CreateOrUpdateExperimentIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.CreateOrUpdateGroupIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.CreateOrUpdateTemperatureControllerIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.CreateOrUpdateTemperatureControllerScriptIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.CreateOrUpdateTestCellIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteExperimentCellGroupIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteExperimentIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteExperimentScriptIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteExportFoldersIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteScriptExecutionIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteScriptIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DeleteTestCellIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DisconnectTesterIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DuplicateExperimentIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.DuplicateScriptIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ImportScriptExecutionIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ImportScriptExecutionOutputFileIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ImportScriptIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.MoveExperimentScriptToPositionIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.ResetControllerChannelIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.RestartSingleExecutableIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.SetExperimentScriptStartTemperatureIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.StartSingleExecutableIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.StopSingleExecutableIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.UnassignTemperatureControllerFromChannelIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.UnassignTestCellFromChannelIntegrationCommand => true,
			Domain.Integrations.Contract.Commands.UpdateScriptIntegrationCommand => true,
			Domain.Measurements.Contract.DataCollectors.RetryPatTesterDataImport => true,
			Domain.Measurements.Contract.DataViews.CreateOrUpdateDataViewChartCommand => true,
			Domain.Measurements.Contract.DataViews.CreateOrUpdateDataViewSourceCommand => true,
			Domain.Measurements.Contract.DataViews.DataViewChartDuplicateCommand => true,
			Domain.Measurements.Contract.DataViews.DataViewChartsDeleteCommand => true,
			Domain.Measurements.Contract.DataViews.DeleteDataViewsCommand => true,
			Domain.Measurements.Contract.DataViews.Requests.ApplyAsTemplateToChartsCommand => true,
			Domain.Measurements.Contract.DataViews.Requests.MoveChartBelowCommand => true,
			Domain.Measurements.Contract.DataViews.Requests.MoveChartCommand => true,
			Domain.Measurements.Contract.DataViews.Requests.SetChartUnitFormatCommand => true,
			Domain.Measurements.Contract.DataViews.UpdateDataViewSlotStylesCommand => true,
			Domain.Measurements.Contract.Outputs.ConfirmScriptExecutionErrorsCommand => true,
			Domain.Measurements.Contract.Outputs.ReexportScriptExecutionsCommand => true,
			Domain.Measurements.Contract.Outputs.RestartScriptExecutionsCommand => true,
			Domain.Measurements.Contract.Outputs.SaveScreenshotCommand => true,
			Domain.Measurements.Contract.Templates.Requests.CreateOrUpdateChartsTemplateCommand => true,
			Domain.Measurements.Contract.Templates.Requests.DeleteChartsTemplatesCommand => true,
			Domain.Measurements.Contract.Templates.Requests.SetAsDefaultChartsTemplateCommand => true,
			Domain.Scripts.Contract.Requests.CreateOrUpdateScriptCommand => true,
			Domain.Scripts.Contract.Requests.DeleteScriptCommand => true,
			Domain.Scripts.Contract.Requests.DuplicateScriptCommand => true,
			Domain.Scripts.Contract.Requests.ImportScriptCommand => true,
			Domain.Systems.Contract.Backup.BackupDatabaseCommand => true,
			Domain.Systems.Contract.Backup.RestoreDatabaseCommand => true,
			Domain.Systems.Contract.Certificates.ApplyCertificateFromCertificateStore => true,
			Domain.Systems.Contract.Certificates.GenerateCertificate => true,
			Domain.Systems.Contract.Certificates.UploadCertificate => true,
			Domain.Systems.Contract.Databases.VacuumDatabaseCommand => true,
			Domain.Systems.Contract.Exports.ArchiveExperiment => true,
			Domain.Systems.Contract.Exports.DeleteExperimentExport => true,
			Domain.Systems.Contract.Exports.ZipExperimentForDownload => true,
			Domain.Systems.Contract.Logs.SetLogLevelCommand => true,
			Domain.Systems.Contract.Resets.FactoryResetCommand => true,
			Domain.Systems.Contract.Systems.ServerRestartCommand => true,
			Domain.Systems.Contract.Updates.AutomaticUpdateCommand => true,
			Domain.Systems.Contract.Updates.CheckAutomaticUpdatePossibleCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateElectrodeCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateElectrolyteCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateInsulationSleeveCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateLowerPlungerCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateMaterialCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateSealingRingCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateTestCellCommand => true,
			Domain.TestCells.Contract.Requests.CreateOrUpdateUpperPlungerCommand => true,
			Domain.TestCells.Contract.Requests.DeleteElectrodeCommand => true,
			Domain.TestCells.Contract.Requests.DeleteElectrolyteCommand => true,
			Domain.TestCells.Contract.Requests.DeleteInsulationSleeveCommand => true,
			Domain.TestCells.Contract.Requests.DeleteLowerPlungerCommand => true,
			Domain.TestCells.Contract.Requests.DeleteMaterialCommand => true,
			Domain.TestCells.Contract.Requests.DeleteSealingRingCommand => true,
			Domain.TestCells.Contract.Requests.DeleteTestCellCommand => true,
			Domain.TestCells.Contract.Requests.DeleteUpperPlungerCommand => true,
			Domain.TestCells.Contract.Requests.DisassembleTestCellCommand => true,
			_ => false,
		};
	}
}
