/*
 * Wraps an IServerConnection so that every command and query result passes through the error
 * service before reaching the caller. Each method awaits the inner connection, hands the result to
 * IErrorService.LogResult and then returns it unchanged. Command execution is the exception: its
 * result is reduced to a success flag after logging.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.ErrorHandling;

namespace SollaRix.Server.WebUi.Backend;

public class ErrorHandledServerConnection : IErrorHandledServerConnection
{
    private IServerConnection _innerConnection;
    private IErrorService _errorService;

    public ErrorHandledServerConnection(IServerConnection serverConnection, IErrorService errorService)
    {
        _innerConnection = serverConnection;
        _errorService = errorService;
    }

    public async Task<bool> ExecuteAsync(ICommand command, string description)
    {
        var commandResultDto = await _innerConnection.ExecuteAsync(command).ConfigureAwait(false);
        _errorService.LogResult(commandResultDto, description);

        // True when the command result carries no error, as judged by HasErrorForCompatibility.
        return !commandResultDto.HasErrorForCompatibility();
    }

    public async Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto
    {
        var result = await _innerConnection.QueryAsync<TResult>(query).ConfigureAwait(false);
        _errorService.LogResult(result);

        return result;
    }

    /// <summary>
    /// The cast binds the call to the ICommand overload; without it, overload resolution prefers
    /// this generic method again (identity conversion on TCommand), and it would call itself
    /// without end.
    /// </summary>
    public Task<bool> ExecuteAsync<TCommand>(TCommand command, string description) where TCommand : ICommand
        => ExecuteAsync((ICommand)command, description);

    public async Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query) where TResult : IServerDto
    {
        var result = await _innerConnection.QueryAsync(query).ConfigureAwait(false);
        _errorService.LogResult(result);

        return result;
    }

    public async Task<Result<TResult>> QueryAsync<TResult>(ISubscribableSingleQuery<TResult> query) where TResult : IServerDto
    {
        var result = await _innerConnection.QueryAsync(query).ConfigureAwait(false);
        _errorService.LogResult(result);

        return result;
    }

    public async Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query) where TResult : IServerDto
    {
        var result = await _innerConnection.QueryListAsync(query).ConfigureAwait(false);
        _errorService.LogResult(result);

        return result;
    }
}
