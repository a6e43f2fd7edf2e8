// Stand-in for Havit.Blazor: a messenger message shown as a toast of a theme colour.
namespace Havit.Blazor.Components.Web.Bootstrap;

public class BootstrapMessengerMessage : MessengerMessage
{
	public ThemeColor? Color { get; set; }

	/// <summary>Milliseconds after which the toast hides; null keeps it until closed.</summary>
	public int? AutohideDelay { get; set; }
}
