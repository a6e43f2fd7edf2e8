/*
 * Checks ChangeExperimentRefId commands by including the ExperimentRefId rule set. That component
 * is built with an experiment read-model reader supplied through the constructor.
 */
using FluentValidation;
using JetBrains.Annotations;

using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;

using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Experiment;

[UsedImplicitly(ImplicitUseTargetFlags.WithInheritors)]
public class ChangeExperimentRefIdValidator : Contract.Infrastructure.Commands.CommandValidator<ChangeExperimentRefId>
{
    /// <summary>
    /// The reader comes in through constructor injection and goes straight to the component. The
    /// validator keeps no field of its own for it.
    /// </summary>
    public ChangeExperimentRefIdValidator(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> reader)
    {
        Include(new ExperimentRefId<ChangeExperimentRefId>(reader));
        
    }
}
