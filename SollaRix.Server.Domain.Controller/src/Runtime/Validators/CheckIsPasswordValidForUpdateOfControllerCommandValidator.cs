/*
 * Registers no rules for CheckIsPasswordValidForUpdateOfControllerCommand, and because the
 * constructor is empty the command passes this validator's own checks whatever its contents.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class CheckIsPasswordValidForUpdateOfControllerCommandValidator : ContextAbstractValidator<CheckIsPasswordValidForUpdateOfControllerCommand, DynamicValidationContext>
    {
        public CheckIsPasswordValidForUpdateOfControllerCommandValidator()
        {
        }
    }
}
