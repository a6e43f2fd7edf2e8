namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Momentaufnahme des Aggregates zu einem Zeitpunkt für die Fehlerfreiheit
/// </summary>
public interface ISnapshot : IAggregateEvent
{
	/// <summary>
	/// Replay resumes after this version rather than from the first event.
	/// </summary>
	long RestartWithVersionNumber { get; set; }
	bool AllowSnapshots { get; }
	/// <summary>
	/// Sets how many events may pass before a new snapshot is taken.
	/// </summary>
	int NumberOfEventsBeforeSnapshot { get; }
}
