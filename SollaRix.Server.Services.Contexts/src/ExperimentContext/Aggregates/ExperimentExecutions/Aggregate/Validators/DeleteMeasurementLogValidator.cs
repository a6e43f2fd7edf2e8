/*
 * Validator for DeleteMeasurementLog with an empty constructor, so only rules from
 * CommandValidator apply.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class DeleteMeasurementLogValidator : CommandValidator<DeleteMeasurementLog>
    {
        public DeleteMeasurementLogValidator()
        {
        }
    }
}
