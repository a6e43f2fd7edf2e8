/*
 * Binds ConnectTesterCommand to the context-aware validator base without declaring any rules, so
 * no property of the command is checked here.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class ConnectTesterCommandValidator : ContextAbstractValidator<ConnectTesterCommand, DynamicValidationContext>
    {
        public ConnectTesterCommandValidator()
        {
        }
    }
}
