/*
 * One build history record of a cell: its date and its event data as text.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory
{
	public interface ICellBuildHistory
	{
		DateTimeOffset Date { get; set; }
		String EventData { get; set; }
	}
}
