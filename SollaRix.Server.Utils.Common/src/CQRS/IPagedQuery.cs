namespace SollaRix.Server.Utils.Common.CQRS;
/// <summary>
/// A null Page means no particular page was requested.
/// </summary>
public interface IPagedQuery
{
    /// <summary>
    /// Use this field to request a certain page of results. 
    /// </summary>
    Page? Page { get; set; }
}
