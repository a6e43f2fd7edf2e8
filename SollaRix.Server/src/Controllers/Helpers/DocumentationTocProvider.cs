/*
 * Builds a Markdown table of contents by walking the documentation tree depth-first. Directories
 * become headings, and files become links to the ai-documentation endpoint under the given base
 * URL.
 */
using SollaRix.Server.Domain.Integrations.Integration;
using SollaRix.Server.WebUi.Documentations;
using System;
using System.Text;

namespace SollaRix.Server.Controllers.Helpers;

public class DocumentationTocProvider : IDocumentationTocProvider
{
    public string BuildMarkdownToc(string baseUrl)
    {
        var sb = new StringBuilder();
        GenerateMarkdownToc(DocumentationStructure.GetDocTree(), sb, 1, baseUrl);
        return sb.ToString();
    }

    /// <summary>
    /// The heading depth grows with nesting. The root is "#", its child directories are "##", and
    /// so on. A blank line follows each heading and each directory block.
    /// </summary>
    private static void GenerateMarkdownToc(WebUi.Documentations.Models.DocTreeNode item, StringBuilder sb, int level, string baseUrl)
    {
        if (item.IsDirectory)
        {
            sb.AppendLine(new string('#', level) + " " + item.Title);
            sb.AppendLine();
            foreach (var child in item.Children)
            {
                GenerateMarkdownToc(child, sb, level + 1, baseUrl);
            }
            sb.AppendLine();
            return;
        }

        // The path is escaped so characters such as & or spaces cannot break the query string. The
        // two trailing spaces force a Markdown line break between links.
        var encoded = Uri.EscapeDataString(item.Path);
        sb.AppendLine($"[{item.Title}]({baseUrl}/ai-documentation/file?path={encoded})  ");
    }
}
