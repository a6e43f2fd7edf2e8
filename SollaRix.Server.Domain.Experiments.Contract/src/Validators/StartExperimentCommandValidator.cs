/*
 * Validator for StartExperimentCommand from the parent Contract namespace, using
 * DynamicValidationContext as context.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class StartExperimentCommandValidator : ContextAbstractValidator<StartExperimentCommand, DynamicValidationContext>
{
    public StartExperimentCommandValidator()
    {
    }
}
