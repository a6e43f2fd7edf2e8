/*
 * Carries a new reference id string for the experiment itself to ExperimentDefinitionAggregate. No
 * cell group or composer is addressed.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ChangeExperimentRefId : CommandBase,
                                   IExperimentRefId
{
    /// <summary>
    /// Stored as a string rather than a Guid, unlike the ids in the other commands.
    /// </summary>
    public string RefId { get; set; }
}
