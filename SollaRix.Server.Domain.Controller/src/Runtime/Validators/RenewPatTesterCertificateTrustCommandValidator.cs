/*
 * Declares no FluentValidation rules for RenewPatTesterCertificateTrustCommand, so a command
 * reaching this validator is not rejected by anything defined in this class.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using FluentValidation;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class RenewPatTesterCertificateTrustCommandValidator : ContextAbstractValidator<RenewPatTesterCertificateTrustCommand, DynamicValidationContext>
    {
        public RenewPatTesterCertificateTrustCommandValidator()
        {
        }
    }
}
