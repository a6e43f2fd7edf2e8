/*
 * Validator for ExecuteLuaDuringScriptExecutionCommand from the parent Contract namespace, with
 * DynamicValidationContext as its context type.
 */
using SollaRix.Server.Commands.Validations;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Contract.Validators;

public class ExecuteLuaDuringScriptExecutionCommandValidator : ContextAbstractValidator<ExecuteLuaDuringScriptExecutionCommand, DynamicValidationContext>
{
    public ExecuteLuaDuringScriptExecutionCommandValidator()
    {
    }
}
