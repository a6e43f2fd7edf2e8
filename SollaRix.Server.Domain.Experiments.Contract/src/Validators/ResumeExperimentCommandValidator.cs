/*
 * Validator for ResumeExperimentCommand from the parent Contract namespace, with
 * DynamicValidationContext as context type.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class ResumeExperimentCommandValidator : ContextAbstractValidator<ResumeExperimentCommand, DynamicValidationContext>
{
    public ResumeExperimentCommandValidator()
    {
    }
}
