/*
 * Builds a three-item context menu for an experiment row that copies the experiment's name, its
 * description or a full summary to the clipboard. The summary path loads the full experiment by
 * the row's id, then queries each distinct script execution referenced by its cells concurrently
 * and keys the results by execution id. That lookup feeds two matching builders: one writes an
 * HTML document of styled key/value tables, the other Markdown pipe tables. Both strings go to the
 * rich-text clipboard helper together. State, closed time and progress counts come from the row
 * DTO, while groups, cells and executions come from the fetched experiment.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Extensions;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls;

public class ExperimentRowContextMenu : ComponentBase
{
	/// <summary>
	/// Supplies the id used for every server query, and is read directly for state, closed time and
	/// the progress counts in both summaries, so those parts reflect the row rather than the
	/// freshly fetched experiment.
	/// </summary>
	[Parameter]
	public required LeanExperimentDto Dto { get; set; }

	/// <summary>
	/// Queries return a result whose Value can be null; the copy methods treat a null Value as
	/// "nothing to copy" and stop or drop that item.
	/// </summary>
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;

	/// <summary>
	/// Blazor diffs by these sequence numbers, so they must stay constant for each source position;
	/// gaps such as 8, 14 and 16 are allowed.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxContextMenu>(0);
		builder.AddComponentParameter(1, "Icon", FontAwesomeIcon.EllipsisVertical);
		// Items render in the order they are added here: two plain copies, a divider, then the
		// summary.
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(menuBuilder => {
			menuBuilder.OpenComponent<HxContextMenuItem>(3);
			menuBuilder.AddComponentParameter(4, "Icon", FontAwesomeIcon.Clipboard);
			menuBuilder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create(this, async () => {
				// The first two items use data already on the row, so they need no server round
				// trip.
				await JsRuntime.CopyTextToClipboardAsync(Dto.Name).ConfigureAwait(false);
			}));
			menuBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(7, "Copy Name")));
			menuBuilder.CloseComponent();

			menuBuilder.OpenComponent<HxContextMenuItem>(9);
			menuBuilder.AddComponentParameter(10, "Icon", FontAwesomeIcon.Clipboard);
			menuBuilder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create(this, async () => {
				// A null description is copied as an empty string.
				await JsRuntime.CopyTextToClipboardAsync(Dto.Description ?? string.Empty).ConfigureAwait(false);
			}));
			menuBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(13, "Copy Description")));
			menuBuilder.CloseComponent();

			menuBuilder.OpenComponent<HxDropdownDivider>(15);
			menuBuilder.CloseComponent();

			menuBuilder.OpenComponent<HxContextMenuItem>(17);
			menuBuilder.AddComponentParameter(18, "Icon", FontAwesomeIcon.ClipboardList);
			menuBuilder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create(this, async () => {
				// Only this item queries the server, and it copies both the HTML and Markdown
				// forms.
				await CopyRichTextAsync().ConfigureAwait(false);
			}));
			menuBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(21, "Copy Summary")));
			menuBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Performs the same loading as CopyRichTextAsync but puts only the Markdown text on the
	/// clipboard.
	/// </summary>
	private async Task CopyMarkdownAsync()
	{
		var experimentResult = await ServerConnection.QueryAsync(new GetExperimentQuery
		{
			ExperimentId = Dto.Id,
			WithProgressPatches = false,
		}).ConfigureAwait(false);

		ExperimentDto? experiment = experimentResult.Value;
		// If the experiment cannot be loaded, the method returns and nothing is copied.
		if (experiment is null) return;

		// Distinct means an execution shared by several cells is queried once; for example, cells
		// referencing A, B and A give two queries. Results with a null Value are dropped, so the
		// builders must cope with ids that are absent from this dictionary.
		Dictionary<Guid, ScriptExecutionDto> execDetails = (await Task.WhenAll(
				experiment.Groups.SelectMany(g => g.Cells)
					.SelectMany(c => c.Executions.Select(e => e.ScriptExecutionId))
					.Distinct()
					.ToArray()
					.Select(id => ServerConnection.QueryAsync(new GetScriptExecutionQuery {
						ScriptExecutionId = id,
						WithProgressPatches = false,
					}))
			).ConfigureAwait(false))
			.Where(r => r.Value != null)
			.ToDictionary(r => r.Value!.Id, r => r.Value!);

		await JsRuntime.CopyTextToClipboardAsync(BuildMarkdownSummary(experiment, execDetails)).ConfigureAwait(false);
	}

	private async Task CopyRichTextAsync()
	{
		var experimentResult = await ServerConnection.QueryAsync(new GetExperimentQuery
		{
			ExperimentId = Dto.Id,
			WithProgressPatches = false,
		}).ConfigureAwait(false);

		ExperimentDto? experiment = experimentResult.Value;
		if (experiment is null) return;

		Dictionary<Guid, ScriptExecutionDto> execDetails = (await Task.WhenAll(
				experiment.Groups.SelectMany(g => g.Cells)
					.SelectMany(c => c.Executions.Select(e => e.ScriptExecutionId))
					.Distinct()
					.ToArray()
					.Select(id => ServerConnection.QueryAsync(new GetScriptExecutionQuery {
						ScriptExecutionId = id,
						WithProgressPatches = false,
					}))
			).ConfigureAwait(false))
			.Where(r => r.Value != null)
			.ToDictionary(r => r.Value!.Id, r => r.Value!);

		// Both formats are built from the same experiment and execution lookup, so their content
		// matches.
		string html = BuildHtmlSummary(experiment, execDetails);
		string markdown = BuildMarkdownSummary(experiment, execDetails);
		await JsRuntime.CopyRichTextToClipboardAsync(html, markdown).ConfigureAwait(false);
	}

	private string BuildHtmlSummary(
		ExperimentDto experiment,
		IReadOnlyDictionary<Guid, ScriptExecutionDto> executionDetails)
	{
		var sb = new StringBuilder();

		// Full HTML document
		sb.AppendLine("<!DOCTYPE html><html><body>");

		// Experiment title
		sb.AppendLine($"<h1>{experiment.Name}</h1>");
		if (!string.IsNullOrEmpty(experiment.Description))
			sb.AppendLine($"<blockquote>{experiment.Description}</blockquote>");

		// Each row is a label, a value, and optional CSS appended to the value cell's style; here
		// the experiment number is bolded.
		var rows = new List<(string k, string v, string? extraStyle)> {
			("No.", $"{experiment.ExperimentNumber}", "font-weight: bold;"),
			("State", $"{Dto.CalculatedExperimentState}", null),
			("Progress", BuildProgressText(), null),
			("Created", experiment.Created.ToLongFormatWithOffset(), null),
		};
		// Closed and Path rows appear only when there is a value, so tables vary in length.
		if (Dto.Closed is not null)
			rows.Add(("Closed", Dto.Closed.Value.ToLongFormatWithOffset(), null));
		if (!string.IsNullOrEmpty(experiment.ExperimentRelativePath))
			rows.Add(("Path", $"<code>{experiment.ExperimentRelativePath}</code>", null));
		AppendHtmlTable(sb, rows);

		foreach (ExperimentCellGroupDto group in experiment.Groups) {
			sb.AppendLine($"<h3>{group.Name}</h3>");
			if (!string.IsNullOrEmpty(group.Description))
				sb.AppendLine($"<p>{group.Description}</p>");

			// A group without cells still gets its heading and description.
			if (group.Cells.Length == 0)
				continue;

			foreach (ExperimentTestCellDto cell in group.Cells) {
				sb.AppendLine($"<h4>{cell.ToTestCellReferenceString()}, {cell.TestCellPatCellType.ToDescriptionString()}</h4>");

				if (cell.Channel is { } ch) {
					var chRows = new List<(string k, string v, string? extraStyle)> {
						("Controller", ch.ControllerName, "font-weight: bold;"),
						("Channel", ch.ChannelName, null),
					};
					if (!string.IsNullOrEmpty(ch.ChannelBoardSerialNumber))
						chRows.Add(("Board S/N", ch.ChannelBoardSerialNumber, null));
					AppendHtmlTable(sb, chRows);
				}

				// Matches only a non-null composition that has at least one field.
				if (cell.Composition is { Fields.Length: > 0 }) {
					sb.AppendLine("<p><strong>Composition:</strong></p>");
					var compRows = cell.Composition.Fields
						.OrderBy(f => f.Definition.Position)
						.Select((f, i) => {
							// The definition's colour wins; the first field by position is bolded
							// only when it has no colour. For example, if the first field is red,
							// it is shown red and not bold.
							string? color = f.Definition.Style?.Color is not null ? $"color: {f.Definition.Style.Color};" : null;
							string? extraStyle = i == 0 && color is null ? "font-weight: bold;" : color;
							return (f.Definition.Name, f.ToDisplayStringValue(), extraStyle);
						})
						.ToList();
					AppendHtmlTable(sb, compRows);
				}

				if (cell.Executions.Length > 0) {
					sb.AppendLine("<p><strong>Executions:</strong></p>");
					foreach (ExperimentScriptExecutionDto exec in cell.Executions) {
						// When the execution was not loaded, detail stays null: start falls back
						// to the row's StartedOn, Attempt, Finished, Duration and Cycle show "-",
						// and the channel and path cells render empty.
						executionDetails.TryGetValue(exec.ScriptExecutionId, out ScriptExecutionDto? detail);
						DateTimeOffset? startTime = detail?.StartedExecutionServerInfoOn ?? exec.StartedOn;
						DateTimeOffset? finishTime = detail?.FinishedExecutionServerInfoOn;
						// detail.Time is read as seconds, converted to a TimeSpan and formatted
						// for display.
						string time = detail is not null ? TimeSpan.FromSeconds(detail.Time).ToScriptLogFormat() : "-";

						var execRows = new List<(string k, string v, string? extraStyle)> {
							("Script", exec.Script.ScriptName, "font-weight: bold;"),
							("State", exec.ScriptExecutionState.ToString(), null),
							("Attempt", detail?.Attempt.ToString() ?? "-", null),
							("Started", startTime?.ToLongFormatWithOffset() ?? "-", null),
							("Finished", finishTime?.ToLongFormatWithOffset() ?? "-", null),
							("Duration", time, null),
							("Cycle", detail?.Cycle.ToString() ?? "-", null),
							("Controller", detail?.Channel.ControllerName, null),
							("Channel", detail?.Channel.ChannelName, null),
							("Board S/N", detail?.Channel.ChannelBoardSerialNumber, null),
							("Temp. Controller", detail?.TemperatureController?.TemperatureControllerName, null),
							("Path", detail?.RelativeExportPath, null),
						};
						AppendHtmlTable(sb, execRows);
						// The break keeps consecutive execution tables of one cell visually apart.
						sb.AppendLine("<br/>");
					}
				}
			}
		}

		sb.AppendLine("</body></html>");
		return sb.ToString();
	}

	/// <summary>
	/// Writes a two-column table with an italic "label:" cell of fixed width beside the value cell;
	/// all styling is inline on the table and its cells.
	/// </summary>
	private static void AppendHtmlTable(StringBuilder sb, List<(string k, string v, string? extraStyle)> rows)
	{
		sb.AppendLine("<table border=\"1\" bordercolor=\"#cccccc\" cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%; border-collapse: collapse; margin-bottom: 0.75em; margin-left: 1em; color: #444444;\"><tbody>");
		foreach ((string k, string v, string? extraStyle) in rows) {
			// extraStyle is appended after the base declarations, so it adds to them for the value
			// cell only.
			string style = $" style=\"vertical-align:middle; padding: 2px 6px; border: 1px solid #cccccc; {extraStyle ?? string.Empty}\"";
			// Values may arrive as null from the execution rows and become empty cells here.
			string valueCell = v ?? string.Empty;
			sb.AppendLine($"<tr>" +
							$"<td style=\"vertical-align:middle; padding: 2px 6px; width: 180px; border: 1px solid #cccccc;\"><em>{k}:</em></td>" +
							$"<td{style}>{valueCell}</td>" +
							$"</tr>");
		}
		sb.AppendLine("</tbody></table>");
	}

	private string BuildMarkdownSummary(
		ExperimentDto experiment,
		IReadOnlyDictionary<Guid, ScriptExecutionDto> executionDetails)
	{
		var sb = new StringBuilder();

		// Experiment title
		sb.AppendLine($"# {experiment.Name}");
		if (!string.IsNullOrEmpty(experiment.Description))
		{
			// Blank lines between blocks let Markdown parsers separate the heading, the quote and
			// the tables.
			sb.AppendLine();
			sb.AppendLine($"> {experiment.Description}");
		}
		sb.AppendLine();

		// Experiment info table
		List<string[]> experimentRows = [
			["*No.:*", $"{experiment.ExperimentNumber}"],
			["*State:*", $"{Dto.CalculatedExperimentState}"],
			["*Progress:*", BuildProgressText()],
			["*Created:*", experiment.Created.ToLongFormatWithOffset()],
		];
		if (Dto.Closed is not null)
			experimentRows.Add(["*Closed:*", Dto.Closed.Value.ToLongFormatWithOffset()]);
		if (!string.IsNullOrEmpty(experiment.ExperimentRelativePath))
			experimentRows.Add(["*Path:*", $"`{experiment.ExperimentRelativePath}`"]);
		// With skipHeader set, no header or separator row is written; the headers array only fixes
		// the column count.
		AppendTable(sb, ["Field", "Value"], [.. experimentRows], skipHeader: true);

		// Returns early with the same trimmed text the end of the method would produce when there
		// are no groups.
		if (experiment.Groups.Length == 0)
			return sb.ToString().TrimEnd();

		foreach (ExperimentCellGroupDto group in experiment.Groups) {
			sb.AppendLine();
			sb.AppendLine($"### {group.Name}");
			if (!string.IsNullOrEmpty(group.Description))
			{
				sb.AppendLine();
				sb.AppendLine(group.Description);
			}

			if (group.Cells.Length == 0)
				continue;

			foreach (ExperimentTestCellDto cell in group.Cells) {
				sb.AppendLine();
				sb.AppendLine($"#### {cell.ToTestCellReferenceString()}, {cell.TestCellPatCellType.ToDescriptionString()}");

				if (cell.Channel is { } ch) {
					sb.AppendLine();
					List<string[]> channelRows = [
						["*Controller:*", ch.ControllerName],
						["*Channel:*", ch.ChannelName],
					];
					if (!string.IsNullOrEmpty(ch.ChannelBoardSerialNumber))
						channelRows.Add(["*Board S/N:*", ch.ChannelBoardSerialNumber]);

					AppendTable(sb, ["Property", "Value"], [.. channelRows], skipHeader: true);
				}

				if (cell.Composition is { Fields.Length: > 0 }) {
					sb.AppendLine();
					// Composition fields follow their definition position, with each name
					// italicised and followed by a colon.
					AppendTable(sb, ["Component", "Value"],[
						.. cell.Composition.Fields.
							OrderBy(f => f.Definition.Position)
							.Select(f => (string[])[$"*{f.Definition.Name}:*", f.ToDisplayStringValue()])
					], skipHeader: true);
				}

				if (cell.Executions.Length > 0) {
					sb.AppendLine();
					sb.AppendLine("**Executions:**");
					foreach (ExperimentScriptExecutionDto exec in cell.Executions) {
						executionDetails.TryGetValue(exec.ScriptExecutionId, out ScriptExecutionDto? detail);
						DateTimeOffset? startTime = detail?.StartedExecutionServerInfoOn ?? exec.StartedOn;
						DateTimeOffset? finishTime = detail?.FinishedExecutionServerInfoOn;
						string time = detail is not null ? TimeSpan.FromSeconds(detail.Time).ToScriptLogFormat() : "-";

						// Entries can be null when detail is missing; AppendTable prints them as
						// empty padded cells.
						List<string[]> execRows = [
							["*Script:*", exec.Script.ScriptName],
							["*State:*", exec.ScriptExecutionState.ToString()],
							["*Attempt:*", detail?.Attempt.ToString() ?? "-"],
							["*Started:*", startTime?.ToLongFormatWithOffset() ?? "-"],
							["*Finished:*", finishTime?.ToLongFormatWithOffset() ?? "-"],
							["*Duration:*", time],
							["*Cycle:*", detail?.Cycle.ToString() ?? "-"],
							["*Controller:*", detail?.Channel.ControllerName],
							["*Channel:*", detail?.Channel.ChannelName],
							["*Board S/N:*", detail?.Channel.ChannelBoardSerialNumber],
							["*Temp. Controller:*", detail?.TemperatureController?.TemperatureControllerName],
							["*Path:*", detail?.RelativeExportPath],
						];
						sb.AppendLine();
						AppendTable(sb, ["Key", "Value"], [.. execRows], skipHeader: true);
					}
				}
			}
		}

		// TrimEnd drops the trailing newline left by the last AppendLine.
		return sb.ToString().TrimEnd();
	}

	/// <summary>
	/// For example, 3 finished of 5 with 2 potential gives "3 of 5 scripts finished (+2 not yet
	/// started)"; with 0 potential the bracket is omitted.
	/// </summary>
	private string BuildProgressText()
	{
		string progress = $"{Dto.FinishedScriptExecutionsCount} of {Dto.ScriptExecutionsCount} scripts finished";
		if (Dto.PotentialNewScriptExecutionsCount > 0)
			progress += $" (+{Dto.PotentialNewScriptExecutionsCount} not yet started)";
		return progress;
	}

	/// <summary>
	/// Pads every cell so columns line up in plain text. Each column's width is the longest cell in
	/// that column, or the header length if that is larger and headers are shown. For rows
	/// ["*No.:*", "12"] and ["*State:*", "Running"], the widths are 8 and 7, so the first row
	/// becomes "| *No.:*   | 12      |".
	/// </summary>
	private static void AppendTable(StringBuilder sb, string[] headers, string[][] rows, bool skipHeader = false)
	{
		int cols = headers.Length;
		int[] widths = Enumerable.Range(0, cols)
								.Select(i => Math.Max(
									skipHeader ? 0 : headers[i].Length,
									rows.Select(r => r.ElementAtOrDefault(i)?.Length ?? 0).DefaultIfEmpty(0).Max()))
								.ToArray();

		if (!skipHeader) {
			sb.AppendLine("| " + string.Join(" | ", headers.Select((h, i) => h.PadRight(widths[i]))) + " |");
			// The separator uses at least one dash, so a zero-width column still produces a valid
			// Markdown divider.
			sb.AppendLine("| " + string.Join(" | ", widths.Select(w => new string('-', Math.Max(w, 1)))) + " |");
		}

		foreach (string[] row in rows)
			sb.AppendLine("| " + string.Join(" | ", row.Select((c, i) => (c ?? "").PadRight(widths[i]))) + " |");
	}
}
