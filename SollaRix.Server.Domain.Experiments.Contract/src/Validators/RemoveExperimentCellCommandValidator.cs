/*
 * Validator type for RemoveExperimentCellCommand from the Requests namespace, parameterized by
 * DynamicValidationContext through the ContextAbstractValidator base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class RemoveExperimentCellCommandValidator : ContextAbstractValidator<RemoveExperimentCellCommand, DynamicValidationContext>
{
    public RemoveExperimentCellCommandValidator()
    {
    }
}
