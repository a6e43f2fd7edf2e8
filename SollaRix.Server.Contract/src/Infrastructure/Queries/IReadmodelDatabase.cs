namespace SollaRix.Server.Contract.Infrastructure.Queries;

/// <summary>
/// Basis Klasse für MongoDB Collection
/// </summary>
public interface IReadmodelDatabase
{
	/// <summary>
	/// Der Name der MongoDB Collection
	/// </summary>
	string CollectionName
	{
		get; set;
	}
}
