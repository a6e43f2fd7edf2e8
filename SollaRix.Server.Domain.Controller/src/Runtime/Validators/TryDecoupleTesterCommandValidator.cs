/*
 * Declares no rules for TryDecoupleTesterCommand, which comes from the Connections.Commands
 * namespace, so this class performs no checks on it.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class TryDecoupleTesterCommandValidator : ContextAbstractValidator<TryDecoupleTesterCommand, DynamicValidationContext>
    {
        public TryDecoupleTesterCommandValidator()
        {
        }
    }
}
