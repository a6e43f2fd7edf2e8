/*
 * SignalR hub that lets clients open two kinds of streams and make two kinds of request/response
 * calls. List subscriptions are registered with the notification service, and script execution
 * streams are started on the stream actor; cancelling the caller's token unregisters or stops
 * them. ExecuteAsync and QueryAsync look up a type by name and optional version, deserialize the
 * JSON payload into it, and pass it to the command executor. Their failures come back to the
 * client as error DTOs. SubscribeToList, by contrast, throws when the query cannot be resolved or
 * parsed.
 */
using System.Text.Json;
using System.Threading.Channels;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Domain.Measurements.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Types;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Notifications;

public class ClientHub : Hub
{
    private readonly ITypeFinder<ICommand> _commandTypeFinder;
    private readonly ITypeFinder<IQuery> _queryTypeFinder;
    private readonly ILogger<ClientHub> _logger;
    private readonly IScriptExecutionStreamSubscriptionFactory _streamSubscriptionFactory;
    private readonly ISubscriptionFactory _subscriptionFactory;
    private readonly INotificationService _notificationService;
    private readonly IScriptExecutionStreamActor _streamActor;
    private readonly ICommandExecutor _commandExecutor;

    public ClientHub
    (
        ITypeFinder<ICommand> commandTypeFinder,
        ITypeFinder<IQuery> queryTypeFinder,
        ILogger<ClientHub> logger,
        ISubscriptionFactory subscriptionFactory,
        INotificationService notificationService,
        IScriptExecutionStreamActor streamActor,
        IScriptExecutionStreamSubscriptionFactory streamSubscriptionFactory,
        ICommandExecutor commandExecutor
    )
    {
        _commandTypeFinder = commandTypeFinder;
        _queryTypeFinder = queryTypeFinder;
        _logger = logger;
        _subscriptionFactory = subscriptionFactory;
        _notificationService = notificationService;
        _streamActor = streamActor;
        _streamSubscriptionFactory = streamSubscriptionFactory;
        _commandExecutor = commandExecutor;
    }

    public async Task<ChannelReader<EntityListEvent>> SubscribeToList(string entityType,
        string queryTypeName, string queryJson, string? version = null, CancellationToken cancellationToken = default)
    {
        // An unknown query name throws here rather than returning an error DTO, so the client's
        // stream invocation fails.
        var type = _queryTypeFinder.FindType(queryTypeName, version) ?? throw new NotSupportedException($"Did not find query type: {queryTypeName}");
        // The `as IQuery` cast gives null both for a JSON literal null and for a type that does
        // not implement IQuery, and either case becomes this exception.
        var query = JsonSerializer.Deserialize(queryJson, type, JsonOptionsProvider.Options) as IQuery ?? throw new Exception($"Could not parse query type: {queryTypeName}");

        var parsedQuery = query;
        
        // The subscription is registered before its reader is returned and stays registered until
        // the token is cancelled.
        var subscription = await _subscriptionFactory.CreateAsync(entityType, parsedQuery!).ConfigureAwait(false); 
        _notificationService.RegisterSubscription(subscription);
        
        // If the token is already cancelled, Register runs the callback at once, so the
        // subscription is removed straight after being added.
        cancellationToken.Register(() => { _notificationService.RemoveSubscription(subscription); });

        return subscription.ChannelReader;
    }

    public async Task<ChannelReader<ScriptExecutionOutputLineDto[]>> SubscribeToScriptExecutionStream(
        StreamRequest request, CancellationToken cancellationToken)
    {
        // The stream subscription is created and started before cancellation is hooked up.
        var subscription = await _streamSubscriptionFactory.CreateAsync(request).ConfigureAwait(false);
        if (_logger.IsEnabled(LogLevel.Debug))
        {
            _logger.LogDebug("Stream requested: {Request}", request.SerializeObjectWithApplicationOptions());
        }

        await _streamActor.StartAsync(subscription).ConfigureAwait(false);

        cancellationToken.Register(() => 
        {
            // The flag is set before the stop call, and StopAsync's task is not awaited because
            // the Register callback is synchronous.
            subscription.Canceled = true;
            _streamActor.StopAsync(subscription);
        });
        
        return subscription.ChannelReader;
    }

    /// <summary>
    /// Type resolution, deserialization and execution each have their own catch with a distinct
    /// message, so the client can tell which stage failed; only the outer catch logs.
    /// </summary>
    public async Task<CommandEnvelopeDto> ExecuteAsync(string? version, string typeName, string json)
    {
        try
        {
            Type commandType;
            ICommand command;

            try
            {
                // A null from the finder is turned into an ArgumentException that the catch below
                // reports the same way as an exception thrown by the finder.
                commandType = _commandTypeFinder.FindType(typeName, version) ?? throw new ArgumentException($"Invalid request type: {typeName}. Type must implement ICommand.");
            }
            catch (Exception ex)
            {
                return Result.Fail<ICommandResultDto>(ex, $"Failed resolving type {typeName}").ToCommandResultDto().ToCommandEnvelopeDto();
            }

            try
            {
                // Null covers a JSON literal null or a type that is not an ICommand; it gives a
                // failure without an exception.
                command = JsonSerializer.Deserialize(json, commandType, JsonOptionsProvider.Options) as ICommand;
                if (command == null)
                {
                    return Result.CustomFail<ICommandResultDto>($"Failed deserializing to {typeName}").ToCommandResultDto().ToCommandEnvelopeDto();
                }
            }
            catch (Exception ex)
            {
                return Result.Fail<ICommandResultDto>(ex, $"Failed deserializing {typeName}").ToCommandResultDto().ToCommandEnvelopeDto();
            }

            try
            {
                // The command is cancelled through ConnectionAborted when the client disconnects.
                var result = await _commandExecutor.ExecuteTypelessAsync(command, Context.ConnectionAborted).ConfigureAwait(false);
                return new CommandEnvelopeDto { Result = result.ToCommandResultDto() };
            }
            catch (Exception ex)
            {
                return Result.Fail<ICommandResultDto>(ex, $"Failed handling {typeName}").ToCommandResultDto().ToCommandEnvelopeDto();
            }
        }
        catch (Exception ex)
        {
            // Reached only if building one of the inner failure envelopes itself throws.
            _logger.LogError(ex, "Error handling execute async");
            return Result.Fail<ICommandResultDto>(ex, $"Failed executing command {typeName} on server").ToCommandResultDto().ToCommandEnvelopeDto();
        }
    }

    /// <summary>
    /// Every failure is thrown into the single catch, which logs and returns a DTO with only
    /// ErrorReason set; the parameter order differs from ExecuteAsync, with version last and
    /// optional.
    /// </summary>
    public async Task<QueryResultDto> QueryAsync(string typeName, string json, string? version = null)
    {
        try
        {
            var type = _queryTypeFinder.FindType(typeName, version);
            if (type == null)
            {
                throw new ArgumentException($"Invalid request type: {typeName}. Type must implement IRequest.");
            }

            var deserialized = JsonSerializer.Deserialize(json, type, JsonOptionsProvider.Options);

            if (deserialized == null)
            {
                throw new ArgumentException($"Deserialization of {typeName} failed");
            }
            
            // The cast throws InvalidCastException when the resolved type is not an IQuery, and
            // the catch below reports it.
            var result = await _commandExecutor.ExecuteTypelessQueryAsync((IQuery)deserialized, Context.ConnectionAborted).ConfigureAwait(false);

            if (result is ISingleResult singleResult)
            {
                // Single results are unwrapped: a wrapped string gives ValueType "String", and a
                // null value gives an empty ValueType with a null Value.
                return new QueryResultDto { ValueType = singleResult.ObjectResult?.GetType().Name ?? string.Empty, Value = singleResult.ObjectResult };
            }

            // Other results are sent as they are, typed by their runtime class name.
            return new QueryResultDto { ValueType = result?.GetType().Name ?? string.Empty, Value = result };
        }
        catch(Exception ex)
        {
            _logger.LogError(ex, "Error handling query");

            return new QueryResultDto
            {
                ErrorReason = ex.GetExceptionReason($"Failed executing query {typeName} on server").ToReasonDto()
            };
        }
    }
}
