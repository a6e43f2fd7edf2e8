/*
 * Validator type for DeleteExperimentCellGroupCommand from the Requests namespace, parameterized
 * by DynamicValidationContext through the ContextAbstractValidator base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class DeleteExperimentCellGroupCommandValidator : ContextAbstractValidator<DeleteExperimentCellGroupCommand, DynamicValidationContext>
{
    public DeleteExperimentCellGroupCommandValidator()
    {
    }
}
