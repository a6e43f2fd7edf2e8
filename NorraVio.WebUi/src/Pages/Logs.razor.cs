/*
 * Serves the /logs page: a dropdown for the server's log level, a link to download log files, and
 * the InMemoryLog and LuaConsole components. OnInitializedAsync reads the current level from the
 * server into _level, which the dropdown displays. Choosing an option writes _level, posts the
 * level back to the server and shows a confirmation toast. _level is the only state shared by
 * loading, rendering and changing the level.
 */
using NorraVio.Server.Messages;
using NorraVio.WebUi.Domains.LuaConsole;
using NorraVio.WebUi.Domains.MemoryLog;
using NorraVio.WebUi.Extensions;
using NorraVio.WebUi.Models;
using NorraVio.WebUi.Settings;
using NorraVio.WebUi.Shared;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using System.Net.Http.Json;
using LogLevel = NorraVio.Server.Messages.LogLevel;

namespace NorraVio.WebUi.Pages;

[Route("/logs")]
public class Logs : ComponentBase
{
	private const string PageTitle = "Settings";

	[Inject]
	protected IHxMessengerService Messenger { get; set; }

	[Inject]
	private HttpClient Http { get; set; }

	/// <summary>
	/// Holds the enum's default value until the server's reply is parsed, and keeps it if parsing
	/// fails.
	/// </summary>
	private LogLevel _level;

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElPageTitle>(0);
		__builder.AddAttribute(1, "ChildContent", (RenderFragment)delegate(RenderTreeBuilder __builder2)
		{
			__builder2.AddContent(2, PageTitle);
		});
		__builder.CloseComponent();
		__builder.AddMarkupContent(3, "\n\n\n");
		__builder.AddMarkupContent(4, "<h2>File Logs</h2>\n\n");
		__builder.OpenElement(5, "div");
		__builder.AddAttribute(6, "class", "logs__file-logs-container ");
		__builder.OpenComponent<HxCard>(7);
		__builder.AddAttribute(8, "HeaderTemplate", (RenderFragment)delegate(RenderTreeBuilder __builder2)
		{
			__builder2.AddContent(9, "Logs");
		});
		__builder.AddAttribute(10, "BodyTemplate", (RenderFragment)delegate(RenderTreeBuilder __builder2)
		{
			__builder2.OpenComponent<HxSelect<LogLevel, LogLevel>>(11);
			__builder2.AddComponentParameter(12, "CssClass", "logs__loglevel-dropdown");
			__builder2.AddComponentParameter(13, "Label", "Current Log Level");
			// With AutoSort and Nullable both off, the options keep enum declaration order and no
			// empty choice is offered.
			__builder2.AddComponentParameter(14, "AutoSort", false);
			__builder2.AddComponentParameter(15, "Data", (IEnumerable<LogLevel>)Enum.GetValues<LogLevel>());
			__builder2.AddComponentParameter(16, "Nullable", false);
			__builder2.AddComponentParameter(17, "Value", _level);
			__builder2.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<LogLevel>(this, async (LogLevel value) =>
			{
				// Set before the post, so the dropdown shows the new value while the request is
				// still pending.
				_level = value;
				await OnLevelChangedAsync().ConfigureAwait(true);
			}));
			__builder2.AddComponentParameter(19, "ValueExpression", (Expression<Func<LogLevel>>)(() => _level));
			__builder2.CloseComponent();
			__builder2.AddMarkupContent(20, "\n\n\t\t\t");
			__builder2.OpenElement(21, "p");
			__builder2.OpenElement(22, "a");
			// The browser fetches the last logs with filecount=10 straight from the server, not
			// through HttpClient.
			__builder2.AddAttribute(23, "href", AppSettings.ServerUrl + "api/logging/lastlogs?filecount=10");
			__builder2.AddContent(24, "Download all logs here.");
			__builder2.CloseElement();
			__builder2.CloseElement();
		});
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.AddMarkupContent(25, "\n\n");
		__builder.AddMarkupContent(26, "<h2>Last Cached Logs</h2>\n\n");
		__builder.OpenComponent<Domains.MemoryLog.InMemoryLog>(27);
		__builder.CloseComponent();
		__builder.AddMarkupContent(28, "\n\n");
		__builder.OpenComponent<Domains.LuaConsole.LuaConsole>(29);
		__builder.CloseComponent();
	}

	protected override async Task OnInitializedAsync()
	{
		// The reply is parsed as an enum name or number, with case-sensitive name matching. The
		// parse result is ignored, and on failure TryParse sets _level to default(LogLevel).
		_ = Enum.TryParse(await Http.GetStringAsync(AppSettings.ServerUrl + "api/logging/getloglevel").ConfigureAwait(true), out _level);
	}

	private async Task OnLevelChangedAsync()
	{
		// Copied so the toast names the level that was actually posted, even if _level changes
		// before the post completes.
		LogLevel level = _level;
		// The response is discarded, so the success toast appears whatever status the server
		// returns; only an exception prevents it.
		_ = await Http.PostAsJsonAsync(AppSettings.ServerUrl + "api/logging/SetLogLevel", level).ConfigureAwait(true);
		// AutohideDelay is in milliseconds, so the toast closes after five seconds.
		Messenger.AddMessage(new BootstrapMessengerMessage
		{
			Color = ThemeColor.Success,
			AutohideDelay = 5000,
			Text = $"Logging set to {level}"
		});
	}
}
