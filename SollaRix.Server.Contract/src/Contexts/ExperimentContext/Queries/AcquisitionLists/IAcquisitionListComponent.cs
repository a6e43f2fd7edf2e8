/*
 * Component line in an acquisition list; name and position are read-only and the match code is
 * optional.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;

public interface IAcquisitionListComponent
{
	string ComponentName { get; }
	string Description { get; set; }
	string? MatchCode { get; set; }
	int Position { get; }
}
