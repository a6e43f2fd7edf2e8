/*
 * Its attribute sets isCreateCommand true, so this command starts a new experiment execution
 * aggregate rather than acting on an existing one.
 */
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionAggregate), isCreateCommand: true)]
public class CreateExperimentExecution : CommandBase
{
    public string ExperimentName { get; set; }

    public string ExperimentRefId { get; set; }

    public DateTimeOffset ExperimentCreated { get; set; }

    /// <summary>
    /// Nested tree: groups hold cells, and cells hold scripts.
    /// </summary>
    public IList<CreateCellGroup> CellGroups { get; set; }
    
    public bool HardwareDataReductionEnabled { get; set; }
}
