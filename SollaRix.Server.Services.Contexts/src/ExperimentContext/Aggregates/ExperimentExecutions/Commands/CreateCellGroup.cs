/*
 * Describes one named cell group and its cells, nested inside the execution creation command.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

public class CreateCellGroup
{
    public Guid CellGroupId { get; set; }

    public string CellGroupName { get; set; }

    public IList<CreateCell> Cells { get; set; }
}
