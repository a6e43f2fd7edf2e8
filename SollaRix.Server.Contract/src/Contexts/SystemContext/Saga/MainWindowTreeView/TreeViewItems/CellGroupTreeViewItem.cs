/*
 * Mutable tree node for a cell group in the main window tree view, implementing
 * IMainWindowTreeViewItem. Each property wraps a private backing field. Only ResponseId is
 * init-only, so every other value, including the parent link, can change after construction.
 * SubItems holds further IMainWindowTreeViewItem nodes so that items nest into a tree.
 * NavigationParameters carries INavigationData entries alongside the NavigationTransition string.
 */
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS8591
#nullable enable
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public partial record CellGroupTreeViewItem : SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem
{
private System.Guid _responseId;

/// <summary>
/// Fixed once the object is initialized, and stays Guid.Empty if it is never assigned.
/// </summary>
public System.Guid ResponseId
{
    get => _responseId;
    init => _responseId = value;
}
private System.Guid _parentNodeId;

/// <summary>
/// Unlike ResponseId this has a setter, so a node can be pointed at a different parent without
/// being rebuilt.
/// </summary>
public System.Guid ParentNodeId
{
    get => _parentNodeId;
    set => _parentNodeId = value;
}
private string _name = System.String.Empty;

public string Name
{
    get => _name;
    set => _name = value;
}
/// <summary>
/// Only text field allowed to be null, and it starts null, while Name, StateColor and
/// NavigationTransition start as empty strings.
/// </summary>
private string? _toolTip;

public string? ToolTip
{
    get => _toolTip;
    set => _toolTip = value;
}
/// <summary>
/// This flag and the expanded flag both start false, so a new item is disabled and collapsed until
/// they are set.
/// </summary>
private bool _isEnabled;

public bool IsEnabled
{
    get => _isEnabled;
    set => _isEnabled = value;
}
private bool _isExpanded;

public bool IsExpanded
{
    get => _isExpanded;
    set => _isExpanded = value;
}
private string _stateColor = System.String.Empty;

public string StateColor
{
    get => _stateColor;
    set => _stateColor = value;
}
/// <summary>
/// Holds the enum's zero value until a state is assigned.
/// </summary>
private CellGroupTreeViewItemState _state;

public CellGroupTreeViewItemState State
{
    get => _state;
    set => _state = value;
}
private string _navigationTransition = System.String.Empty;

public string NavigationTransition
{
    get => _navigationTransition;
    set => _navigationTransition = value;
}
/// <summary>
/// Each instance gets its own empty list, and the setter replaces the list reference rather than
/// copying its entries.
/// </summary>
private System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData> _navigationParameters = new System.Collections.Generic.List<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData>();

public System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData> NavigationParameters
{
    get => _navigationParameters;
    set => _navigationParameters = value;
}
/// <summary>
/// Typed by the interface, so cell group nodes and composer nodes can be mixed under one parent.
/// </summary>
private System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem> _subItems = new System.Collections.Generic.List<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem>();

public System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem> SubItems
{
    get => _subItems;
    set => _subItems = value;
}
}
#nullable restore
#pragma warning restore CS1591
#pragma warning restore CS1573
#pragma warning restore CS8591
