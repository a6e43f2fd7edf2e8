/*
 * Carries a new description for the experiment as a whole to ExperimentDefinitionAggregate. It has
 * no cell group or composer id and no logic.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeExperimentDescription : CommandBase,
                                        IExperimentDescription
{
    /// <summary>
    /// A non-nullable string with no initializer, so it holds null until set.
    /// </summary>
    public string Description { get; set; }
}
