/*
 * Validator for UpsertMainWindowTreeViewItem that reuses the shared MainWindowTreeViewItem
 * component instead of declaring its own rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands;


namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators
{
    public class UpsertMainWindowTreeViewItemValidator : CommandValidator<UpsertMainWindowTreeViewItem>
    {
        public UpsertMainWindowTreeViewItemValidator()
        {
            // Include merges the component's checks on the item, its ResponseId and its Name into
            // this validator.
            Include(new MainWindowTreeViewItem<UpsertMainWindowTreeViewItem>());
        }
    }
}
