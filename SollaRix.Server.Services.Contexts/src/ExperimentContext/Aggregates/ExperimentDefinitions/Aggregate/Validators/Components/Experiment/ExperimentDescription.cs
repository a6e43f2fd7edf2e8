/*
 * Caps an experiment's description at 1000 characters, as a reusable rule set that command
 * validators can include for any type implementing IExperimentDescription.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment
{
    public class ExperimentDescription<T> : ValidatorBase<T>
        where T : IExperimentDescription
    {
        public ExperimentDescription() : base()
        {
            // A null description passes because FluentValidation's length rule skips null, while
            // 1001 characters fails with severity Error and code Name_2, where Name comes from
            // ValidatorBase.
            RuleFor(item => item.Description).MaximumLength(1000).WithErrorCode($"{base.Name}_2").WithSeverity(FluentValidation.Severity.Error);
        }
    }
}
