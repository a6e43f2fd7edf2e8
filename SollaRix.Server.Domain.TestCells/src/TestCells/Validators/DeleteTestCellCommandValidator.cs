/*
 * Declares a validator for DeleteTestCellCommand. Its constructor is empty, so this class adds no
 * rules to a delete request for a test cell.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.TestCells.Contract.Requests;
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public class DeleteTestCellCommandValidator : ContextAbstractValidator<DeleteTestCellCommand, DynamicValidationContext>
{
    public DeleteTestCellCommandValidator()
    {
    }
}
