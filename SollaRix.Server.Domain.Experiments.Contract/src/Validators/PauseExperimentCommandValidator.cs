/*
 * Validator for PauseExperimentCommand from the parent Contract namespace, using
 * DynamicValidationContext as context.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class PauseExperimentCommandValidator : ContextAbstractValidator<PauseExperimentCommand, DynamicValidationContext>
{
    public PauseExperimentCommandValidator()
    {
    }
}
