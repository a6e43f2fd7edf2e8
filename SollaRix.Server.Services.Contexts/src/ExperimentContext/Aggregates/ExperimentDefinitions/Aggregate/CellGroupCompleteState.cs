/*
 * Tracks which of five parts of a cell group's definition are finished. Definition is computed on
 * each read and is true only when all five flags are true.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
	public class CellGroupCompleteState
    {
	    public bool Description { get; set; }

	    public bool Composition { get; set; }

	    public bool Script { get; set; }

	    public bool Assembly { get; set; }

		public bool Assignment { get; set; }

		public bool Definition => Description && Composition && Script && Assembly && Assignment;
	}
}
