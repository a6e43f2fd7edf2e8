namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// Queries that implement this interface will be passed the full HTTP Request URI that was used to 
/// call SollaRix.Server.Utils. This can be useful for URI-encoding validation.
/// When implementing this interface, also make sure the properties are decorated with JsonIgnore.
/// This will prevent deserialization errors when calling SollaRix.Server.Utils through its primary API.
/// </summary>
public interface IHttpRequestAware : IQuery
{
    /// <summary>
    /// Receives the full request URI the query was called with, before the query runs.
    /// </summary>
    void ApplyContextInformation(string requestUri);
}
