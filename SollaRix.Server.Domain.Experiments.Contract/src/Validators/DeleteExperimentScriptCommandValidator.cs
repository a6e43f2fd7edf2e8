/*
 * Validator type for DeleteExperimentScriptCommand from the Requests namespace, parameterized by
 * DynamicValidationContext through the ContextAbstractValidator base.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class DeleteExperimentScriptCommandValidator : ContextAbstractValidator<DeleteExperimentScriptCommand, DynamicValidationContext>
{
    public DeleteExperimentScriptCommandValidator()
    {
    }
}
