/*
 * Picking list line: a component with an amount, a read-only unit, a picture as Base64 text and a
 * read-only position.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;

public interface IPickingListComponent
{
	string ComponentName { get; }
	string Description { get; set; }
	string? MatchCode { get; set; }
	decimal Amount { get; set; }
	string Unit { get; }
	string Base64Picture { get; set; }
	int Position { get; }
}
