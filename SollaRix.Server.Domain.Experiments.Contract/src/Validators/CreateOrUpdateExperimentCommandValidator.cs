/*
 * Validator type for CreateOrUpdateExperimentCommand from the Requests namespace, parameterized by
 * DynamicValidationContext through the ContextAbstractValidator base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class CreateOrUpdateExperimentCommandValidator : ContextAbstractValidator<CreateOrUpdateExperimentCommand, DynamicValidationContext>
{
    public CreateOrUpdateExperimentCommandValidator()
    {
    }
}
