// Stand-in for Havit.Blazor: the messenger service; HxMessenger shows its messages on the page.
using Havit.Blazor.Components.Web.Bootstrap;

namespace Havit.Blazor.Components.Web;

public class MessengerMessage
{
	public string Key { get; } = Guid.NewGuid().ToString("N");
	public string Title { get; set; }
	public string Text { get; set; }
	public string CssClass { get; set; }
}

public interface IHxMessengerService
{
	event Action<MessengerMessage> OnMessage;

	/// <summary>Generic, so that a call with a target-typed <c>new(...)</c> or another type falls through to the caller's own AddMessage extensions.</summary>
	void AddMessage<TMessage>(TMessage message) where TMessage : MessengerMessage;
}

public class HxMessengerService : IHxMessengerService
{
	public event Action<MessengerMessage> OnMessage;

	public void AddMessage<TMessage>(TMessage message) where TMessage : MessengerMessage => OnMessage?.Invoke(message);
}

public static class HxMessengerServiceExtensions
{
	public static void AddError(this IHxMessengerService messenger, string text) => messenger.AddError(null, text);
	public static void AddError(this IHxMessengerService messenger, string title, string text) => messenger.Add(ThemeColor.Danger, title, text, null);
	public static void AddWarning(this IHxMessengerService messenger, string text) => messenger.Add(ThemeColor.Warning, null, text, 5000);
	public static void AddInformation(this IHxMessengerService messenger, string text) => messenger.Add(ThemeColor.Info, null, text, 5000);
	public static void AddSuccess(this IHxMessengerService messenger, string text) => messenger.Add(ThemeColor.Success, null, text, 5000);

	private static void Add(this IHxMessengerService messenger, ThemeColor color, string title, string text, int? autohideDelay)
		=> messenger.AddMessage(new BootstrapMessengerMessage { Color = color, Title = title, Text = text, AutohideDelay = autohideDelay });
}
