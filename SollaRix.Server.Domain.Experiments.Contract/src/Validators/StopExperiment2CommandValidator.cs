/*
 * Validator for StopExperiment2Command from the parent Contract namespace, using
 * DynamicValidationContext as context.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class StopExperiment2CommandValidator : ContextAbstractValidator<StopExperiment2Command, DynamicValidationContext>
{
    public StopExperiment2CommandValidator()
    {
    }
}
