/*
 * Reusable rule set for commands that expose a MainWindowTreeViewItem. The item, its ResponseId
 * and its Name must each be non-empty.
 */
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators.Components
{
    public class MainWindowTreeViewItem<T> : ValidatorBase<T> where T : IIMainWindowTreeViewItem
    {
        public MainWindowTreeViewItem()
        {
            // Stopping at the first failed rule keeps a null item from reaching the two rules that
            // read through it.
            ClassLevelCascadeMode = CascadeMode.Stop;
            RuleFor(item => item.MainWindowTreeViewItem)
                .NotEmpty()
                .BuildWithError();

            RuleFor(item => item.MainWindowTreeViewItem.ResponseId)
                .NotEmpty()
                .BuildWithError();

            RuleFor(item => item.MainWindowTreeViewItem.Name)
                .NotEmpty()
                .BuildWithError();
        }      
    }
}
