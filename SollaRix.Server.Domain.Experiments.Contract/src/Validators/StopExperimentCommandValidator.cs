/*
 * Validator for StopExperimentCommand from the parent Contract namespace, using
 * DynamicValidationContext as context.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class StopExperimentCommandValidator : ContextAbstractValidator<StopExperimentCommand, DynamicValidationContext>
{
    public StopExperimentCommandValidator()
    {
    }
}
