/*
 * Command that carries new settings for the ExperimentCellGridAggregate; its attribute passes
 * false, where the creation command passes true.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;

[BelongsToAggregate(typeof(ExperimentCellGridAggregate), false)]
public class ChangeExperimentCellGridSettings : CommandBase
{
    /// <summary>
    /// This property has no initializer, so it stays null unless the sender assigns it.
    /// </summary>
    public ExperimentCellGridSettings Settings { get; set; }
}
