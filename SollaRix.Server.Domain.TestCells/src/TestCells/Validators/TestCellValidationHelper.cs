/*
 * Provides the checks behind the test cell validator as generic static methods, so any validation
 * context type can use them. Each check takes a repository and a shared transaction from the
 * context data, so all lookups run on the caller's transaction. Failures are added to the context
 * at the current property path rather than thrown. The name check runs for every command. The PAT
 * button and controller checks return at once when no id is given.
 */
using SollaRix.Server.Domain.TestCells.TestCells.Models;
using SollaRix.Server.Domain.TestCells.TestCells.Repositories;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

namespace SollaRix.Server.Domain.TestCells.TestCells.Validators;

public static class TestCellValidationHelper
{
    public static async Task BeUniqueNameHelperAsync<T>(ValidationContext<T> context, Guid? testCellId, string? cellTag)
    {
        var sharedTransaction = context.GetFromContextData<SharedTransaction>();
        var repository = context.GetFromContextData<ITestCellRepository>();

        // An empty or whitespace tag skips the uniqueness check entirely.
        if (string.IsNullOrWhiteSpace(cellTag))
        {
            return;
        }

        // The lookup uses the trimmed tag, so "A " and "A" match the same cell, but the failure
        // message shows the tag untrimmed.
        var testCells = await repository.LoadTestCellsByTagsAsync(new[] { cellTag.Trim() }, sharedTransaction).ConfigureAwait(false);
        // For a new cell, any cell that already has this tag is a conflict.
        if (testCellId == null)
        {
            if (testCells.Length > 0)
                context.AddFailure(context.PropertyPath, $"The provided name {cellTag} already exists.");
        }
        else
        {
            // For an edit, the cell's own row is excluded. Example: the tag loads cell X; an edit
            // of X passes, while an edit of Y fails.
            if (testCells.Any(item => item.Id != testCellId))
                context.AddFailure(context.PropertyPath, $"The provided name {cellTag} already exists.");
        }
    }

    public static async Task HasNoPatButtonAsync<T>(ValidationContext<T> context, Guid? testCellId)
    {
        if (!testCellId.HasValue)
        {
            return;
        }

        var sharedTransaction = context.GetFromContextData<SharedTransaction>();
        var repository = context.GetFromContextData<ITestCellRepository>();
        var testCell = await repository.LoadAsync(testCellId, sharedTransaction).ConfigureAwait(false);

        // A missing cell is reported, and the null-conditional below then skips the PAT button
        // test.
        if (testCell == null)
            context.AddFailure(context.PropertyPath, $"Test Cell {testCellId} was not found");
            
        if (testCell?.PatButton != null)
        {
            context.AddFailure(context.PropertyPath, $"Test Cell {testCell.CellTag} has a PAT Button and can not be edited");
        }
    }

    public static async Task HasNoControllerAssignmentAsync<T>(ValidationContext<T> context, Guid? testCellId)
    {
        if (!testCellId.HasValue)
        {
            return;
        }

        var sharedTransaction = context.GetFromContextData<SharedTransaction>();
        var repository = context.GetFromContextData<ITestCellRepository>();
        var controllerCrossDomainService = context.GetFromContextData<ITestCellControllerCrossDomainService>();
        var testCell = await repository.LoadAsync(testCellId, sharedTransaction).ConfigureAwait(false);

        // A missing cell adds no failure here; in the create-or-update validator, the PAT button
        // rule already reports it.
        if (testCell == null) return;

        // The controller domain is queried by CellTag, not by id, and any non-null reference
        // blocks the edit.
        var controller = await controllerCrossDomainService.GetChannelReferenceAsync(testCell.CellTag).ConfigureAwait(false);
        if (controller != null)
        {
            context.AddFailure(context.PropertyPath, $"Test Cell {testCell.CellTag} is assigned to a controller/channel and can not be edited");
        }
    }
}
