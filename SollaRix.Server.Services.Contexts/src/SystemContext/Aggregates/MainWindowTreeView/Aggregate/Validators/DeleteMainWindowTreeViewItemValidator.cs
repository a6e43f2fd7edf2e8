/*
 * Validator for DeleteMainWindowTreeViewItem that requires a non-empty ResponseId.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators
{
    public class DeleteMainWindowTreeViewItemValidator : CommandValidator<DeleteMainWindowTreeViewItem>
    {
        public DeleteMainWindowTreeViewItemValidator()
        {
            // NotEmpty on a Guid rejects the default value, so a command whose ResponseId is
            // Guid.Empty fails validation.
            RuleFor(item => item.ResponseId)
                .NotEmpty()
                .BuildWithError();
        }
    }
}
