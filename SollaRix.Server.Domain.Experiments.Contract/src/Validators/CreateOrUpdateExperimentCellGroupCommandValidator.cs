/*
 * Validator type for CreateOrUpdateExperimentCellGroupCommand from the Requests namespace,
 * parameterized by DynamicValidationContext through the ContextAbstractValidator base class here.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class CreateOrUpdateExperimentCellGroupCommandValidator : ContextAbstractValidator<CreateOrUpdateExperimentCellGroupCommand, DynamicValidationContext>
{
    public CreateOrUpdateExperimentCellGroupCommandValidator()
    {
    }
}
