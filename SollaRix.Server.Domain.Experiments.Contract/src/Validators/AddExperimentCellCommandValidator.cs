/*
 * Validator for AddExperimentCellCommand, named through its Requests namespace, with
 * DynamicValidationContext as its context type.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class AddExperimentCellCommandValidator : ContextAbstractValidator<Requests.AddExperimentCellCommand, DynamicValidationContext>
{
    public AddExperimentCellCommandValidator()
    {
    }
}
