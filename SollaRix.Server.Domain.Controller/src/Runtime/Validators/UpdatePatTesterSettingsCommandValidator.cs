/*
 * Registers nothing for UpdatePatTesterSettingsCommand, and its empty constructor means this
 * validator accepts the command's settings without any property check.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class UpdatePatTesterSettingsCommandValidator : ContextAbstractValidator<UpdatePatTesterSettingsCommand, DynamicValidationContext>
    {
        public UpdatePatTesterSettingsCommandValidator()
        {
        }
    }
}
