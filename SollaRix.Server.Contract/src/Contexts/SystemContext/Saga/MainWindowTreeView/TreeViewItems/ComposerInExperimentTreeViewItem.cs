/*
 * Mutable tree node implementing IMainWindowTreeViewItem. Besides the shared display, navigation
 * and child fields, it records an ExperimentId, a CellGroupId, a ScriptAborted flag, a composer
 * state and a PositionInList. ResponseId alone is init-only, and every other property here has a
 * plain setter that stores its value without checks. Because SubItems is typed by the interface,
 * this node can sit under cell group nodes or hold other items.
 */
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS8591
#nullable enable
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public partial record ComposerInExperimentTreeViewItem : SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem
{
private System.Guid _responseId;

/// <summary>
/// Assigned only during initialization, and stays Guid.Empty if it is left out.
/// </summary>
public System.Guid ResponseId
{
    get => _responseId;
    init => _responseId = value;
}
private System.Guid _parentNodeId;

/// <summary>
/// Replaceable after creation, which lets the item be moved under another parent node.
/// </summary>
public System.Guid ParentNodeId
{
    get => _parentNodeId;
    set => _parentNodeId = value;
}
private System.Guid _experimentId;

/// <summary>
/// This Guid and CellGroupId are stored independently, and nothing here compares them with the
/// parent node's identifiers.
/// </summary>
public System.Guid ExperimentId
{
    get => _experimentId;
    set => _experimentId = value;
}
private System.Guid _cellGroupId;

public System.Guid CellGroupId
{
    get => _cellGroupId;
    set => _cellGroupId = value;
}
private string _name = System.String.Empty;

public string Name
{
    get => _name;
    set => _name = value;
}
/// <summary>
/// Null by default, while the other text properties start as empty strings.
/// </summary>
private string? _toolTip;

public string? ToolTip
{
    get => _toolTip;
    set => _toolTip = value;
}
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
private string _navigationTransition = System.String.Empty;

public string NavigationTransition
{
    get => _navigationTransition;
    set => _navigationTransition = value;
}
private string _stateColor = System.String.Empty;

public string StateColor
{
    get => _stateColor;
    set => _stateColor = value;
}
/// <summary>
/// Starts false and is stored separately from State, so the two values are not kept in step by this
/// type.
/// </summary>
private bool _scriptAborted;

public bool ScriptAborted
{
    get => _scriptAborted;
    set => _scriptAborted = value;
}
/// <summary>
/// Uses ComposerTreeViewItemState rather than the cell group's state enum, and starts at that
/// enum's zero value.
/// </summary>
private ComposerTreeViewItemState _state;

public ComposerTreeViewItemState State
{
    get => _state;
    set => _state = value;
}
/// <summary>
/// Defaults to 0. The setter stores any int as given, with no range check and no uniqueness check
/// against sibling items.
/// </summary>
private int _positionInList;

public int PositionInList
{
    get => _positionInList;
    set => _positionInList = value;
}
/// <summary>
/// Each instance gets a fresh empty list. Assigning replaces the reference, so later changes made
/// through the assigned list also show up here.
/// </summary>
private System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData> _navigationParameters = new System.Collections.Generic.List<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData>();

public System.Collections.Generic.IList<SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.INavigationData> NavigationParameters
{
    get => _navigationParameters;
    set => _navigationParameters = value;
}
/// <summary>
/// Child items of any IMainWindowTreeViewItem type, empty for a new instance.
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
