/*
 * Holds one cell group's cells under an experiment id, plus a completion flag; Cells starts empty,
 * not null.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions;

public class CellGroup
{
    public Guid CellGroupId { get; set; }
    public bool IsComplete { get; set; }
    public Guid ExperimentId { get; set; }
    public IList<Cell> Cells { get; set; } = new List<Cell>();
}
