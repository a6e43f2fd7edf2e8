/*
 * Holds no rules for UnassignTestCellFromChannelCommand, and the empty constructor leaves every
 * property of the command unchecked by this class.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class UnassignTestCellFromChannelCommandValidator : ContextAbstractValidator<UnassignTestCellFromChannelCommand, DynamicValidationContext>
    {
        public UnassignTestCellFromChannelCommandValidator()
        {
        }
    }
}
