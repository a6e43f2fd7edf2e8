/*
 * Component command shape that wraps one tree view item, typed by the IMainWindowTreeViewItem
 * contract from the contract assembly.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators.Components;

public interface IIMainWindowTreeViewItem : ICommand
{
    public IMainWindowTreeViewItem MainWindowTreeViewItem { get; set; }
}
