namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Objekt im Kontext der Komunikation vom System (Ereignisse und Befehle)
/// </summary>
public interface ICommunicationObject
{
	/// <summary>
	/// Die Versionsnummer bei Aggregaten wird hier geführt.
	/// </summary>
	long VersionNumber
	{
		// Used with AggregateId for optimistic concurrency checks on writes.
		get; set;
	}

	/// <summary>
	/// ID des Aggregates
	/// </summary>
	Guid AggregateId
	{
		get;
	}

	/// <summary>
	/// Event darf unabhängig der Versionsnummerierung geschrieben werden.
	/// </summary>
	bool IgnoreConcurrency
	{
		get; set;
	}

	/// <summary>
	/// Identifiziert die Ursprungsnachricht und zugleich den ausgelösten Vorgang 
	/// </summary>
    Guid CorrelationId
    {
        // Shared by all messages that come from the same original request.
        get; set;
    }

}
