/*
 * Declares no rules for AssignTestCellToChannelCommand, so this validator adds no property checks
 * beyond what ContextAbstractValidator itself supplies.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;


namespace SollaRix.Server.Domain.Controller.Runtime.Validators
{
    public class AssignTestCellToChannelCommandValidator : ContextAbstractValidator<AssignTestCellToChannelCommand, DynamicValidationContext>
    {
        public AssignTestCellToChannelCommandValidator()
        {
        }
    }
}
