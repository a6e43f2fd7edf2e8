namespace SollaRix.Server.Domain.Integrations.Integration;

/// <summary>
/// Builds a markdown item describing the integration API.
/// </summary>
public interface IIntegrationApiDocumentationProvider
{
    /// <summary>
    /// Returns the integration API description as markdown, with baseUrl given for building links.
    /// </summary>
    string BuildMarkdown(string baseUrl);
}
