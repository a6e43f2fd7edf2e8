using System.Text;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using EventStore.ClientAPI;
using Newtonsoft.Json;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Keeps every successful command (when Common:PersistSuccessfulCommands is set): it is appended,
/// as JSON under its type name, to the event store stream "command-&lt;command type&gt;", so the
/// commands that changed the system can be read back later.
/// </summary>
public class CommandHandlerSuccessfulCommandPersister<T> : IHandleCommand<T> where T : ICommand
{
    private static readonly JsonSerializerSettings Settings = new() { TypeNameHandling = TypeNameHandling.Auto };
    private readonly IHandleCommand<T> _inner;
    private readonly IEventStoreConnection _connection;

    public CommandHandlerSuccessfulCommandPersister(IHandleCommand<T> inner, IEventStoreConnection connection)
    {
        _inner = inner;
        _connection = connection;
    }

    public async Task<CommandResult> HandleAsync(T command)
    {
        var result = await _inner.HandleAsync(command).ConfigureAwait(false);
        if (!result.IsSuccessful) return result;

        var type = command.GetType();
        var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command, type, Settings));
        await _connection.AppendToStreamAsync($"command-{type.GenerateTypeName()}", ExpectedVersion.Any,
            new[] { new EventData(Guid.NewGuid(), type.FullName!, true, data, null) }).ConfigureAwait(false);
        return result;
    }
}
