/*
 * Validates a SystemCommand by requiring a non-empty Name; its context type is
 * DynamicValidationContext.
 */
using SollaRix.Server.Commands.Contract;
using FluentValidation;

namespace SollaRix.Server.Commands.Validations;

public sealed class SystemCommandValidator : ContextAbstractValidator<SystemCommand, DynamicValidationContext>
{
    public SystemCommandValidator()
    {
        RuleFor(command => command.Name).NotEmpty();
    }
}
