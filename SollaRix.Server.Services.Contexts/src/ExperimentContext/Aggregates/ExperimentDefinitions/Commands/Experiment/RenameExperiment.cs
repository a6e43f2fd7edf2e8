/*
 * Carries a new experiment name to ExperimentDefinitionAggregate through the same IExperimentName
 * interface that CreateExperiment implements.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class RenameExperiment : CommandBase,
                                IExperimentName
{
    /// <summary>
    /// Has no initializer, so it is null unless the sender sets it.
    /// </summary>
    public string Name { get; set; }
}
