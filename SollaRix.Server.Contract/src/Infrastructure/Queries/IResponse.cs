namespace SollaRix.Server.Contract.Infrastructure.Queries;

/// <summary>
/// Gehört zum CQRS Pattern. Response ist eine Datenrückgabe als Folge eines Befehls.
/// </summary>
public interface IResponse
{
	/// <summary>
	/// Wird nicht bei Readmodels benötigt.
	/// </summary>
	Guid ResponseId { get; }

	/// <summary>
	/// ResponseId is read-only, while IsSuccessful can be set by the handler.
	/// </summary>
	bool IsSuccessful { get; set; }
}
