/*
 * Shows a confirmation dialog before a script execution is restarted. It compares the execution's
 * current configuration with the restart context that the server returns. OnInitialized registers
 * the component with the dialog service, and OpenAsync queries the server, builds a
 * RestartDialogContext and shows the ElDialog captured in BuildRenderTree. The body's checkbox and
 * name input write into that same context object, which IsConfirmEnabled reads to enable or
 * disable the confirm button. Because _dialog is only assigned through the reference capture,
 * OpenAsync depends on the component having rendered first.
 */
using System.Linq.Expressions;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.Dialogs;

public class RestartScriptExecutionDialog : ComponentBase, IDialog<RestartScriptExecutionDialog.RestartRequest, bool>
{
	/// <summary>
	/// Added to a "New" cell when that field differs from the current configuration.
	/// </summary>
	private const string DifferentCellClass = "restart-comparison-table__cell--different";

	[Inject] private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = null!;
	[Inject] private IDialogService DialogService { get; set; } = null!;

	/// <summary>
	/// Assigned by the reference capture in BuildRenderTree and still null before the first render.
	/// </summary>
	private ElDialog<RestartDialogContext, bool> _dialog = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElDialog<RestartDialogContext, bool>>(0);
		builder.AddComponentParameter(1, "Title", new Func<RestartDialogContext, string>(_ => "Restart Script Execution"));
		builder.AddComponentParameter(2, "Size", ModalSize.Large);
		builder.AddComponentParameter(3, "ButtonColor", ThemeColor.Warning);
		builder.AddComponentParameter(4, "ButtonText", "Delete Data and Restart");
		builder.AddComponentParameter(5, "ButtonIcon", FontAwesomeIcon.RotateExclamation);
		builder.AddComponentParameter(6, "OnConfirmClick", EventCallback.Factory.Create<RestartDialogContext>(this, new Func<RestartDialogContext, Task>(OnConfirmAsync)));
		// Re-evaluated with the live context, so the button follows the checkbox and name input as
		// they change.
		builder.AddComponentParameter(7, "ConfirmDisabled", new Func<RestartDialogContext, bool>(c => !IsConfirmEnabled(c)));
		// Wraps RenderBody so that each render of the dialog body receives the context passed to
		// ShowAsync.
		builder.AddComponentParameter(8, "BodyTemplate", (RenderFragment<RestartDialogContext>)(context => body => RenderBody(body, context)));
		builder.AddComponentReferenceCapture(9, value => _dialog = (ElDialog<RestartDialogContext, bool>)value);
		builder.CloseComponent();
	}

	/// <summary>
	/// Lays out three stacked rows: the comparison table, the data-loss warning, and the
	/// confirmation controls. Helper output is wrapped in regions so the helpers can number their
	/// frames from 0 without clashing with this method's sequence numbers.
	/// </summary>
	private void RenderBody(RenderTreeBuilder builder, RestartDialogContext context)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "mt-3");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "restart-comparison-table");

		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "row g-0");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "col restart-comparison-table__column d-flex flex-column");
		builder.AddMarkupContent(8, "<h5>Configuration Comparison:</h5>");
		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "flex-grow-1 rounded border p-2");
		builder.OpenElement(11, "table");
		builder.AddAttribute(12, "class", "table table-sm");
		builder.AddMarkupContent(13, "<thead><tr><th class=\"restart-comparison-table__field-name\">Field</th><th>Current</th><th>New</th></tr></thead>");
		builder.OpenElement(14, "tbody");
		builder.OpenRegion(15);
		RenderComparisonRows(builder, context);
		builder.CloseRegion();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(16, "div");
		builder.AddAttribute(17, "class", "row");
		builder.OpenElement(18, "div");
		builder.AddAttribute(19, "class", "mt-2 col restart-comparison-table__column d-flex flex-column");
		RenderWarning(builder, 20, "Restarting will delete all current data associated with this script execution. Files in the exports folder will be overwritten.");
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(21, "div");
		builder.AddAttribute(22, "class", "row");
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "class", "col d-flex flex-column");
		builder.OpenRegion(25);
		RenderConfirmation(builder, context);
		builder.CloseRegion();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Each row gets its own region because RenderComparisonRow reuses sequence numbers 0–8 on
	/// every call. The "Current" values come from the request's ScriptExecution, and most "New"
	/// values come from the server's Executable.
	/// </summary>
	private static void RenderComparisonRows(RenderTreeBuilder builder, RestartDialogContext context)
	{
		var executable = context.Dto.Executable;
		var scriptExecution = context.Request.ScriptExecution;

		builder.OpenRegion(0);
		RenderComparisonRow(builder, "Channel:",
			current =>
			{
				current.AddContent(0, scriptExecution.Channel.ControllerName);
				current.AddContent(1, ", ");
				current.AddContent(2, scriptExecution.Channel.ChannelName);
			},
			executable.IsChannelChanged ? DifferentCellClass : "",
			next => RenderNewChannel(next, executable.NewChannel));
		builder.CloseRegion();

		builder.OpenRegion(1);
		RenderComparisonRow(builder, "Script:",
			current => current.AddContent(0, $"{executable.OldScript.Name} V: {executable.OldScript.Version}"),
			executable.IsScriptChanged ? DifferentCellClass : "",
			next => next.AddContent(0, $"{executable.NewScript.Name} V: {executable.NewScript.Version}"));
		builder.CloseRegion();

		builder.OpenRegion(2);
		RenderComparisonRow(builder, "Test Cell:",
			current => current.AddContent(0, scriptExecution.TestCell.CellTag),
			executable.IsScriptChanged ? DifferentCellClass + " d-flex gap-1" : "d-flex gap-1",
			next =>
			{
				next.AddContent(0, scriptExecution.TestCell.CellTag);
				// The new test cell shows the current tag, plus a "Released!" badge when the
				// server reports the cell was freed early.
				if (executable.TestCell.FreedEarly)
				{
					RenderBadge(next, 1, "Released!");
				}
			});
		builder.CloseRegion();

		builder.OpenRegion(3);
		RenderComparisonRow(builder, "Temperature Controller:",
			current => current.AddContent(0, executable.OldTemperatureController?.TemperatureControllerName),
			executable.IsTemperatureControllerChanged ? DifferentCellClass : "",
			next => next.AddContent(0, executable.NewTemperatureController?.TemperatureControllerName));
		builder.CloseRegion();

		builder.OpenRegion(4);
		// State and Started never get a highlight class, and their "New" value is always "-".
		RenderComparisonRow(builder, "State:",
			current => current.AddContent(0, scriptExecution.State),
			null,
			next => next.AddContent(0, "-"));
		builder.CloseRegion();

		builder.OpenRegion(5);
		RenderComparisonRow(builder, "Started:",
			current => current.AddContent(0, scriptExecution.StartedExecutionServerInfoOn.ToHumanDateTime()),
			null,
			next => next.AddContent(0, "-"));
		builder.CloseRegion();
	}

	/// <summary>
	/// Emits one table row: the field label, the current value, and the new value with an optional
	/// CSS class. Both value cells are passed as render fragments so each caller decides its own
	/// markup.
	/// </summary>
	private static void RenderComparisonRow(RenderTreeBuilder builder, string fieldName, RenderFragment currentValue, string? newValueCssClass, RenderFragment newValue)
	{
		builder.OpenElement(0, "tr");
		builder.OpenElement(1, "td");
		builder.AddAttribute(2, "class", "restart-comparison-table__field-name");
		builder.AddContent(3, fieldName);
		builder.CloseElement();
		builder.OpenElement(4, "td");
		builder.AddContent(5, currentValue);
		builder.CloseElement();
		builder.OpenElement(6, "td");
		builder.AddAttribute(7, "class", newValueCssClass);
		builder.AddContent(8, newValue);
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Shows the target controller and channel, or a "Not Inserted!" badge when the server supplies
	/// no new channel. The two branches use distinct sequence numbers (0–3 and 4).
	/// </summary>
	private static void RenderNewChannel(RenderTreeBuilder builder, ScriptExecutionChannelReferenceDto? newChannel)
	{
		if (newChannel is not null)
		{
			builder.OpenElement(0, "span");
			builder.AddContent(1, newChannel.ControllerName);
			builder.AddContent(2, ", ");
			builder.AddContent(3, newChannel.ChannelName);
			builder.CloseElement();
		}
		else
		{
			RenderBadge(builder, 4, "Not Inserted!");
		}
	}

	/// <summary>
	/// The caller's sequence number opens a region so the badge's internal numbering (0–2) stays
	/// isolated. This lets the badge be placed next to other content within one builder.
	/// </summary>
	private static void RenderBadge(RenderTreeBuilder builder, int sequence, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<ElBadge>(0);
		builder.AddComponentParameter(1, "Color", (ThemeColor?)ThemeColor.Light);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private static void RenderWarning(RenderTreeBuilder builder, int sequence, string text)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<ElWarn>(0);
		builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// When the execution isn't startable, only a warning is shown and no controls are rendered.
	/// Otherwise the checkbox and the script-name input are shown independently, so both appear for
	/// executions older than one day.
	/// </summary>
	private void RenderConfirmation(RenderTreeBuilder builder, RestartDialogContext context)
	{
		if (!context.Dto.IsStartable)
		{
			RenderWarning(builder, 0, "Not restartable.");
			return;
		}

		if (context.RequiresCheckbox)
		{
			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "d-flex mt-2");
			builder.OpenComponent<HxCheckbox>(3);
			builder.AddComponentParameter(4, "Text", "I confirm that I want to restart this script execution");
			builder.AddComponentParameter(5, "Value", context.CheckboxConfirmed);
			// Creating the callback with this as receiver makes Blazor re-render this component
			// after the value changes. That re-render is what re-evaluates ConfirmDisabled.
			builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => context.CheckboxConfirmed = value)));
			builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => context.CheckboxConfirmed));
			builder.CloseComponent();
			builder.CloseElement();
		}

		if (context.RequiresScriptNameConfirmation)
		{
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "mt-2");
			builder.OpenElement(10, "label");
			builder.AddAttribute(11, "class", "form-label");
			builder.AddContent(12, "Type the script name to confirm: ");
			builder.OpenElement(13, "strong");
			builder.AddContent(14, context.Dto.Executable.NewScript.Name);
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenComponent<HxInputText>(15);
			// The value is committed on the change event rather than on each keystroke. The
			// confirm button therefore enables only after the input loses focus or Enter is
			// pressed.
			builder.AddComponentParameter(16, "BindEvent", BindEvent.OnChange);
			builder.AddComponentParameter(17, "Placeholder", "Enter script name");
			builder.AddComponentParameter(18, "Value", context.ScriptNameInput);
			builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => context.ScriptNameInput = value)));
			builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => context.ScriptNameInput));
			builder.CloseComponent();
			builder.CloseElement();
		}
	}

	/// <summary>
	/// Fetches the restart context from the server and derives the confirmation requirements from
	/// the start time compared against UtcNow. For example, an execution started 3 hours ago needs
	/// only the checkbox, while one started 2 days ago needs both the checkbox and the typed script
	/// name.
	/// </summary>
	private async Task<RestartDialogContext> CreateContext(RestartRequest request)
	{
		var scriptExecution = request.ScriptExecution;
		Result<ScriptExecutionRestartContextDto> restartContextResult =
			await ErrorHandledServerConnection.QueryAsync(new GetScriptExecutionRestartContextQuery()
			{
				ScriptExecutionId = scriptExecution.Id,
			}).ConfigureAwait(false);
		
		// A result without a value aborts opening the dialog with an exception, so no dialog is
		// shown.
		var dto = restartContextResult.Value ?? throw new Exception("Missing restart context from server");
		
		return new RestartDialogContext()
		{
			Request = request,
			RequiresCheckbox = scriptExecution.StartedExecutionServerInfoOn < DateTime.UtcNow.AddHours(-1),
			RequiresScriptNameConfirmation = scriptExecution.StartedExecutionServerInfoOn < DateTime.UtcNow.AddDays(-1),
			CheckboxConfirmed = false,
			ScriptNameInput = "",
			Dto = dto
		};
	}

	/// <summary>
	/// Builds the context before showing the dialog and converts the ElDialog result into the
	/// IElDialogResult expected by the dialog service.
	/// </summary>
	public async Task<IElDialogResult<bool>> OpenAsync(RestartRequest request)
	{
		RestartDialogContext context = await CreateContext(request).ConfigureAwait(false);
		return (await _dialog.ShowAsync(context).ConfigureAwait(false)).ToElDialogResult();
	}

	/// <summary>
	/// Script-name confirmation is checked before the checkbox. Since the one-day rule implies the
	/// one-hour rule, an old execution is confirmed by the typed name alone and the checkbox value
	/// isn't consulted. Both strings are trimmed and compared ordinally and case-sensitively: "
	/// Cycle " matches "Cycle", but "cycle" does not.
	/// </summary>
	private bool IsConfirmEnabled(RestartDialogContext context)
	{
		if (!context.Dto.IsStartable)
		{
			return false;
		}

		if (context.RequiresScriptNameConfirmation)
		{
			return string.Equals(context.ScriptNameInput.Trim(), context.Dto.Executable.NewScript.Name.Trim(), StringComparison.Ordinal);
		}

		if (context.RequiresCheckbox)
		{
			return context.CheckboxConfirmed;
		}

		return true;
	}

	/// <summary>
	/// Only closes the dialog with true. The restart itself is left to whoever receives the dialog
	/// result.
	/// </summary>
	private Task OnConfirmAsync(RestartDialogContext context)
	{
		return _dialog.HideAsync(true);
	}

	protected override void OnInitialized()
	{
		// Registration lets IDialogService route RestartRequest instances to this component
		// instance.
		DialogService.RegisterDialog<RestartRequest, bool>(this);
	}

	public record RestartRequest(ScriptExecutionDto ScriptExecution) : IDialogRequest<bool>;

	/// <summary>
	/// Mutable state shared by the body renderers, the value-changed callbacks and IsConfirmEnabled
	/// for a single opening of the dialog.
	/// </summary>
	public record RestartDialogContext
	{
		public required RestartRequest Request { get; set; }
		public bool CheckboxConfirmed { get; set; }
		public required string ScriptNameInput { get; set; }
		public required bool RequiresCheckbox { get; set; }
		public required bool RequiresScriptNameConfirmation { get; set; }
		public required ScriptExecutionRestartContextDto Dto { get; set; }
	}
}
