/*
 * Records one created cell group, with its name, id and cells, inside the execution creation
 * event.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class CellGroupCreated
{
    public string CellGroupName { get; set; }

    public Guid CellGroupId { get; set; }

    public IList<CellCreated> Cells { get; set; }
}
