/*
 * Groups cell records under one id, with one simple execution state for the whole group.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

public class CellGroupEntity
{
    public Guid CellGroupId { get; set; }

    public IList<CellEntity> Cells { get; set; }

    public ExperimentExecutionSimpleState State { get; set; }
}
