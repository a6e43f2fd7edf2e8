/*
 * Validator for TryDecoupleTesterCommand in the dynamic validation context; its constructor
 * registers no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class TryDecoupleTesterCommandValidator :
    ContextAbstractValidator<TryDecoupleTesterCommand, DynamicValidationContext>
{
    public TryDecoupleTesterCommandValidator()
    {
    }
}
