using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure;

/// <summary>
/// Outcome of writing to the event store: the events written, the next expected stream version and
/// the exceptions met. Successful while no exception was added.
/// </summary>
public class PersistanceResult
{
    private readonly List<Exception> _exceptions = new();

    public IList<IAggregateEvent> PersistedEvents { get; } = new List<IAggregateEvent>();

    public long NextVersionNumber { get; set; }

    public IReadOnlyList<Exception> Exceptions => _exceptions.AsReadOnly();

    public bool IsSuccessful => _exceptions.Count == 0;

    public void AddException(Exception exception) => _exceptions.Add(exception);
}
