namespace SollaRix.Server.WebUi.Documentations.Models;

/// <summary>A help page: its Markdown path under the documentation root and its title.</summary>
public record DocPathInfo(string Path, string Title);
