/*
 * Validates the command that raises a composer's execution order by merging the CellGroupId and
 * ComposerId rule sets into this validator.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer
{
    public class IncrementExecutionOrderValidator : CommandValidator<IncrementExecutionOrder>
    {
        public IncrementExecutionOrderValidator() : base()
        {
            // Include copies the component's rules in, so they run together with any rules from
            // the CommandValidator base and their errors are collected into one result.
            Include(new CellGroupId<IncrementExecutionOrder>());

            Include(new ComposerId<IncrementExecutionOrder>());


        }
    }
}
