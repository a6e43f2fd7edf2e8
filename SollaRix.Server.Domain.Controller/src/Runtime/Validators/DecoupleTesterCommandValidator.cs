/*
 * Validates DecoupleTesterCommand, taken from the Discovery.Queries namespace, but its constructor
 * declares no rules, so nothing on the command is checked here.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class DecoupleTesterCommandValidator : ContextAbstractValidator<DecoupleTesterCommand, DynamicValidationContext>
    {
        public DecoupleTesterCommandValidator()
        {
        }
    }
}
