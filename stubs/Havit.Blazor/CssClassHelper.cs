// Stand-in for Havit.Blazor: joins CSS class names, skipping empty ones.
namespace Havit.Blazor.Components.Web;

public static class CssClassHelper
{
	public static string Combine(params string[] classes) => string.Join(" ", classes.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()));
}
