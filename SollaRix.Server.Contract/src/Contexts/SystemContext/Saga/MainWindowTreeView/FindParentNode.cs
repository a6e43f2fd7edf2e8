/*
 * Record with two Guid identifiers, ResponseId and ParentNodeId, whose init accessors let them be
 * assigned only while the object is being constructed or initialized, after which they are
 * read-only.
 */
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS8591
#nullable enable
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;

public partial record FindParentNode
{
private System.Guid _responseId;

public System.Guid ResponseId
{
    get => _responseId;
    init => _responseId = value;
}
private System.Guid _parentNodeId;

public System.Guid ParentNodeId
{
    get => _parentNodeId;
    init => _parentNodeId = value;
}
}
#nullable restore
#pragma warning restore CS1591
#pragma warning restore CS1573
#pragma warning restore CS8591
