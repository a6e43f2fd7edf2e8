/*
 * Declares the web UI's three views of the server connection: a raw one with connection state,
 * subscriptions, streams, commands and queries; one that reports outcomes and returns a success
 * flag for commands; and one that delivers subscriptions as mapped models. Query results and
 * subscription payloads are wrapped in Result.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.WebUi.Backend;

/// <summary>The SignalR connection to the server's webclienthub (ServerConnection).</summary>
public interface IServerConnection
{
    /// <summary>
    /// Connection state and server info are pushed as observables, and ServerInfo may carry null.
    /// </summary>
    IObservable<ServerConnectionResult> IsConnected { get; }
    IObservable<ServerInfo?> ServerInfo { get; }
    IObservable<Result<T>> SubscribeSingle<T>(ISingleQuery<T> query);
    IObservable<Result<T>> SubscribeSingle<T>(ISubscribableSingleQuery<T> query);
    /// <summary>
    /// An untyped query subscription that delivers parsed entity list events, unlike the typed
    /// SubscribeSingle overloads.
    /// </summary>
    IObservable<Result<ParsedEntityListEvent>> Subscribe(IQuery query);
    IObservable<Result<ScriptExecutionOutputLineDto[]>> Stream(StreamRequest request);
    Task<ICommandResultDto> ExecuteAsync(ICommand request);
    Task<ICommandResultDto> ExecuteJsonAsync(ICommand request);
    /// <summary>
    /// Query results are constrained to IServerDto, while SubscribeSingle places no constraint on
    /// its type.
    /// </summary>
    Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query) where TResult : IServerDto;
    Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto;
    Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query) where TResult : IServerDto;
}

/// <summary>An IServerConnection whose outcomes are shown by the error service (ErrorHandledServerConnection).</summary>
public interface IErrorHandledServerConnection
{
    /// <summary>
    /// Commands take a description and yield only a success flag instead of the command result.
    /// </summary>
    Task<bool> ExecuteAsync(ICommand command, string description);
    Task<bool> ExecuteAsync<TCommand>(TCommand command, string description) where TCommand : ICommand;
    Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query) where TResult : IServerDto;
    Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto;
    Task<Result<TResult>> QueryAsync<TResult>(ISubscribableSingleQuery<TResult> query) where TResult : IServerDto;
    Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query) where TResult : IServerDto;
}

/// <summary>Subscriptions mapped to current view data (MappedServerConnection).</summary>
public interface IMappedServerConnection
{
    /// <summary>
    /// Each item arrives as a Result wrapping a SubscriptionResult, or a SubscriptionListResult for
    /// lists, of the model.
    /// </summary>
    IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISingleQuery<TModel> query) where TModel : IServerDto;
    IObservable<Result<SubscriptionResult<TModel>>> Subscribe<TModel>(ISubscribableSingleQuery<TModel> query) where TModel : IServerDto;
    IObservable<Result<SubscriptionListResult<TModel>>> SubscribeToList<TModel>(IListQuery<TModel> query) where TModel : IServerDto;
}
