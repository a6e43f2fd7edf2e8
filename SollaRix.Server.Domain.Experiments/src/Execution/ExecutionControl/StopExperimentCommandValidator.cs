/*
 * Declares no rules, so every StopExperimentCommand passes validation under this validator.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public class StopExperimentCommandValidator : ContextAbstractValidator<StopExperimentCommand, DynamicValidationContext>
{
    public StopExperimentCommandValidator()
    {
    }
}
