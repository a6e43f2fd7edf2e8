using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Shared.Menus;

/// <summary>One entry of the main navigation; a parent has SubItems and usually no Href.</summary>
public class MenuItem
{
	public string Text { get; set; } = "";
	public string? Href { get; set; }
	public string? Hotkey { get; set; }
	public string? CssClass { get; set; }
	public FontAwesomeIcon? Icon { get; set; }
	public bool HasGapBefore { get; set; }
	public List<MenuItem> SubItems { get; set; } = [];

	/// <summary>Without a test of its own an entry is active when the path starts with its Href.</summary>
	public Func<Uri, MenuItem, bool>? IsActive { get; set; }

	public bool IsActiveFor(Uri uri)
		=> IsActive?.Invoke(uri, this)
		   ?? (Href is not null && uri.AbsolutePath.TrimStart('/').StartsWith(Href.TrimStart('/'), StringComparison.OrdinalIgnoreCase))
		   || SubItems.Any(i => i.IsActiveFor(uri));
}
