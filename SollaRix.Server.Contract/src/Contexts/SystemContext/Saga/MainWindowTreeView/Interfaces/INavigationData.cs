namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

/// <summary>
/// One argument of a tree view item's navigation (see IMainWindowTreeViewItem.NavigationParameters);
/// the concrete NavigationParameter* classes carry a key and a typed value.
/// </summary>
public interface INavigationData
{
}
