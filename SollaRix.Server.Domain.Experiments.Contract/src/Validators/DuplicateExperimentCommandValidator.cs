/*
 * Validator type for DuplicateExperimentCommand from the Requests namespace, parameterized by
 * DynamicValidationContext through the ContextAbstractValidator base class.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class DuplicateExperimentCommandValidator : ContextAbstractValidator<DuplicateExperimentCommand, DynamicValidationContext>
{
    public DuplicateExperimentCommandValidator()
    {
    }
}
