/*
 * Bundles a name, a description and a reference id into the command that creates an experiment on
 * ExperimentDefinitionAggregate. It implements the same three interfaces that the separate rename,
 * description and reference id commands use.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;

/// <summary>
/// Unlike every other command here, it passes an extra positional true and exposeAsEndpoint: true.
/// </summary>
[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), true, exposeAsEndpoint: true)]
public class CreateExperiment : CommandBase,
                                IExperimentName,
                                IExperimentDescription,
                                IExperimentRefId
{
    public string Description { get; set; }

    public string Name { get; set; }

    public string RefId { get; set; }
}
