/*
 * Validator for AssignTestCellToChannelCommand in the dynamic validation context; its constructor
 * registers no rules of its own.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;

public class AssignTestCellToChannelCommandValidator :
    ContextAbstractValidator<AssignTestCellToChannelCommand, DynamicValidationContext>
{
    public AssignTestCellToChannelCommandValidator()
    {
    }
}
