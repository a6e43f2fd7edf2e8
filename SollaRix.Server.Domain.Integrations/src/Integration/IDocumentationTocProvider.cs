namespace SollaRix.Server.Domain.Integrations.Integration;

/// <summary>
/// Builds a table-of-contents markdown item.
/// </summary>
public interface IDocumentationTocProvider
{
    /// <summary>
    /// Returns the table of contents as markdown, with baseUrl given for building links.
    /// </summary>
    string BuildMarkdownToc(string baseUrl);
}
