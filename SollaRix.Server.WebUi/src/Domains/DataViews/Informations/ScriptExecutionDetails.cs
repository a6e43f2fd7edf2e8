/*
 * Shows the details of one script execution as a wrapping row of Bootstrap cards. The data comes
 * from two live server subscriptions keyed by ScriptExecutionId: one for the execution itself and
 * one for its input and output variables. OnParametersSet resubscribes only when the id changes.
 * SubscribeToScriptExecution first ends the old subscriptions and clears both cached DTOs, so data
 * for a previous id is not shown. Each subscription callback stores its latest item and schedules
 * a re-render. BuildRenderTree draws the cards while an execution DTO is held and a placeholder
 * otherwise, and Dispose ends both subscriptions.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.DynamicFields;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace SollaRix.Server.WebUi.Domains.DataViews.Informations;

public class ScriptExecutionDetails : ComponentBase, IDisposable
{
	/// <summary>
	/// Handle of the execution-details subscription. It is replaced on every id change and disposed
	/// both there and in Dispose.
	/// </summary>
	private IDisposable? _queryDisposable;
	/// <summary>
	/// Handle of the variables subscription, managed in the same way as the execution handle.
	/// </summary>
	private IDisposable? _variablesQueryDisposable;
	/// <summary>
	/// Latest execution received. It is null until a result arrives and again after an id change,
	/// and null selects the placeholder branch of BuildRenderTree.
	/// </summary>
	private ScriptExecutionDto? _scriptExecution;
	/// <summary>
	/// Latest variables received. They arrive independently of the execution, and null only leaves
	/// out the variable cards.
	/// </summary>
	private ScriptExecutionVariablesOnlyDto? _variables;
	/// <summary>
	/// Id the current subscriptions belong to. It starts as null, so the first OnParametersSet
	/// always subscribes, even for Guid.Empty, because null differs from any Guid.
	/// </summary>
	private Guid? _lastScriptExecutionId;

	/// <summary>
	/// Server connection that both queries are subscribed through.
	/// </summary>
	[Inject]
	private IMappedServerConnection MappedServerConnection { get; set; } = null!;
	[Inject] private ILogger<ScriptExecutionDetails> Logger { get; set; } = null!;

	/// <summary>
	/// Execution to show. Guid.Empty means nothing is selected: no query is sent and the "No script
	/// execution selected." placeholder appears.
	/// </summary>
	[Parameter]
	[EditorRequired]
	public required Guid ScriptExecutionId { get; set; }

	/// <summary>
	/// Extra classes appended to the container class in both the detail and the placeholder branch.
	/// </summary>
	[Parameter]
	public string CssClass { get; set; } = "";
	/// <summary>
	/// Each integer passed to the builder is a fixed sequence number that Blazor's diffing relies
	/// on. Numbers stay tied to their call sites even inside the foreach loops and conditional
	/// branches.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		// Copied into a local so the render fragments below capture this render's execution, not
		// whatever a later subscription callback writes into the field.
		ScriptExecutionDto? execution = _scriptExecution;
		if (execution is not null)
		{
			__builder.OpenElement(0, "div");
			// The flex-wrap and gap classes appear only in this branch, so the cards line up and
			// wrap. The placeholder container does not get them.
			__builder.AddAttribute(1, "class", "script-execution-details__container " + CssClass + " d-flex flex-wrap gap-1");
			__builder.OpenComponent<HxCard>(2);
			__builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(4);
				__builder2.AddAttribute(5, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(6, "Experiment");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(7, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(8);
				__builder2.AddComponentParameter(9, "Name", (object)"Experiment");
				// A null experiment or group name is shown as an empty label rather than passed on
				// as null.
				__builder2.AddComponentParameter(10, "Value", (object)(execution.Experiment.ExperimentName ?? ""));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(11, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(12);
				__builder2.AddComponentParameter(13, "Name", (object)"Group");
				__builder2.AddComponentParameter(14, "Value", (object)(execution.Experiment.ExperimentCellGroupName ?? ""));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(15, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(16);
				__builder2.AddComponentParameter(17, "Name", (object)"Script");
				// Joins the two script fields with " / ". For example, type "X" and name "Y" give
				// "X / Y".
				__builder2.AddComponentParameter(18, "Value", (object)$"{execution.Script.ScriptType} / {execution.Script.ScriptName}");
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(19, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(20);
				__builder2.AddComponentParameter(21, "Name", (object)"Test Cell");
				// Builds "type / tag #build". For example, type "A", tag "B" and build number 3
				// give "A / B #3".
				__builder2.AddComponentParameter(22, "Value", (object)$"{execution.TestCell.PatCellType} / {execution.TestCell.CellTag} #{execution.TestCell.CellBuildNumber}");
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.AddMarkupContent(23, "\n\n\t\t\n\t\t");
			__builder.OpenComponent<HxCard>(24);
			__builder.AddComponentParameter(25, "CssClass", "");
			__builder.AddAttribute(26, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(27);
				__builder2.AddAttribute(28, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(29, "Status");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(30, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(31);
				__builder2.AddComponentParameter(32, "Name", (object)"State");
				__builder2.AddComponentParameter(33, "Value", (object)execution.State.ToString());
				__builder2.CloseComponent();
				// Duration and Cycles are left out while the state is Queued. Every other state
				// shows them.
				if (execution.State != ScriptExecutionState.Queued)
				{
					__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(34);
					__builder2.AddComponentParameter(35, "Name", (object)"Duration");
					// Time is read as a number of seconds, turned into a TimeSpan, then formatted
					// by the project's hours-format extension.
					__builder2.AddComponentParameter(36, "Value", (object)execution.Time.ToTimeSpanFromSeconds().ToScriptExecutionHoursFormat());
					__builder2.CloseComponent();
					__builder2.AddMarkupContent(37, "\n\t\t\t\t\t");
					__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(38);
					__builder2.AddComponentParameter(39, "Name", (object)"Cycles");
					__builder2.AddComponentParameter(40, "Value", (object)$"{execution.Cycle}");
					__builder2.CloseComponent();
				}
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(41);
				__builder2.AddComponentParameter(42, "Name", (object)"Attempt");
				// Attempt is passed to ElLabel as an object without formatting, unlike the state,
				// which is converted with ToString.
				__builder2.AddComponentParameter(43, "Value", (object)execution.Attempt);
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.AddMarkupContent(44, "\n\n\n\t\t");
			__builder.OpenComponent<HxCard>(45);
			__builder.AddAttribute(46, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(47);
				__builder2.AddAttribute(48, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(49, "PAT-Tester");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(50, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(51);
				__builder2.AddComponentParameter(52, "Name", (object)"Controller Type");
				__builder2.AddComponentParameter(53, "Value", (object)execution.Channel.ControllerType);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(54, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(55);
				__builder2.AddComponentParameter(56, "Name", (object)"Controller Name");
				__builder2.AddComponentParameter(57, "Value", (object)execution.Channel.ControllerName);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(58, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(59);
				__builder2.AddComponentParameter(60, "Name", (object)"Channel Name");
				__builder2.AddComponentParameter(61, "Value", (object)execution.Channel.ChannelName);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(62, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(63);
				__builder2.AddComponentParameter(64, "Name", (object)"Board Serial Number");
				__builder2.AddComponentParameter(65, "Value", (object)execution.Channel.ChannelBoardSerialNumber);
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.AddMarkupContent(66, "\n\n\t\t");
			__builder.OpenComponent<HxCard>(67);
			__builder.AddAttribute(68, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(69);
				__builder2.AddAttribute(70, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(71, "Timestamps");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(72, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(73);
				__builder2.AddComponentParameter(74, "Name", (object)"Created");
				// All four timestamps go through FormatDate, so they share one human-readable
				// format.
				__builder2.AddComponentParameter(75, "Value", (object)FormatDate(execution.CreatedOn));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(76, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(77);
				__builder2.AddComponentParameter(78, "Name", (object)"Started");
				__builder2.AddComponentParameter(79, "Value", (object)FormatDate(execution.StartedExecutionServerInfoOn));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(80, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(81);
				__builder2.AddComponentParameter(82, "Name", (object)"Finished");
				__builder2.AddComponentParameter(83, "Value", (object)FormatDate(execution.FinishedExecutionServerInfoOn));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(84, "\n\t\t\t\t");
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(85);
				__builder2.AddComponentParameter(86, "Name", (object)"Data Collected");
				__builder2.AddComponentParameter(87, "Value", (object)FormatDate(execution.DataCollectedOn));
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.AddMarkupContent(88, "\n\n\n\t\t");
			__builder.OpenComponent<HxCard>(89);
			__builder.AddAttribute(90, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(91);
				__builder2.AddAttribute(92, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(93, "Temperature Controller");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(94, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				// The temperature controller is optional. When it is absent, the card still
				// renders and shows "-" as the name.
				ScriptExecutionTemperatureControllerReferenceDto? temperatureController = execution.TemperatureController;
				if (temperatureController is not null)
				{
					__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(95);
					__builder2.AddComponentParameter(96, "Name", (object)"Name");
					__builder2.AddComponentParameter(97, "Value", (object)temperatureController.TemperatureControllerName);
					__builder2.CloseComponent();
				}
				else
				{
					__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(98);
					__builder2.AddComponentParameter(99, "Name", (object)"Name");
					__builder2.AddComponentParameter(100, "Value", (object)"-");
					__builder2.CloseComponent();
				}
			}));
			__builder.CloseComponent();
			__builder.AddMarkupContent(101, "\n\n\t\t");
			__builder.OpenComponent<HxCard>(102);
			__builder.AddComponentParameter(103, "CssClass", "");
			__builder.AddAttribute(104, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(105);
				__builder2.AddAttribute(106, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(107, "Exports");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(108, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<SollaRix.Server.WebUi.Shared.ElLabel>(109);
				__builder2.AddComponentParameter(110, "Name", (object)"Path");
				__builder2.AddComponentParameter(111, "Value", (object)execution.RelativeExportPath);
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			// Snapshot taken for the same reason as the execution. Variables are only drawn inside
			// the execution branch, so variables that arrive first stay hidden until the execution
			// arrives.
			ScriptExecutionVariablesOnlyDto? variables = _variables;
			if (variables is not null)
			{
				// An empty input dictionary produces no card at all, not an empty one.
				if (variables.InputVariables.Any())
				{
					__builder.OpenComponent<HxCard>(112);
					__builder.AddAttribute(113, "HeaderTemplate", (RenderFragment)(__builder2 =>
					{
						__builder2.OpenComponent<HxCardTitle>(114);
						__builder2.AddAttribute(115, "ChildContent", (RenderFragment)(__builder3 =>
						{
							__builder3.AddContent(116, "Input Variables");
						}));
						__builder2.CloseComponent();
					}));
					__builder.AddAttribute(117, "BodyTemplate", (RenderFragment)(__builder2 =>
					{
						__builder2.OpenElement(118, "div");
						__builder2.AddAttribute(119, "class", "d-table");
						// Each entry becomes a table row: the name in a muted pre cell, then "=
						// value" in a second cell. Rows follow the dictionary's enumeration order.
						foreach (KeyValuePair<string, string> item in variables.InputVariables)
						{
							__builder2.OpenElement(120, "div");
							__builder2.AddAttribute(121, "class", "d-table-row");
							__builder2.OpenElement(122, "div");
							__builder2.AddAttribute(123, "class", "d-table-cell text-muted pe-2 text-nowrap");
							__builder2.OpenElement(124, "pre");
							__builder2.AddAttribute(125, "class", "el-variable-name");
							__builder2.AddContent(126, item.Key);
							__builder2.CloseElement();
							__builder2.CloseElement();
							__builder2.AddMarkupContent(127, "\n\t\t\t\t\t\t\t\t\t");
							__builder2.OpenElement(128, "div");
							__builder2.AddAttribute(129, "class", "d-table-cell text-nowrap");
							__builder2.AddContent(130, "= ");
							__builder2.AddContent(131, item.Value);
							__builder2.CloseElement();
							__builder2.CloseElement();
						}
						__builder2.CloseElement();
					}));
					__builder.CloseComponent();
				}
				// Output variables follow the same rule and layout as the inputs: the card appears
				// only when at least one entry exists.
				if (variables.OutputVariables.Any())
				{
					__builder.OpenComponent<HxCard>(132);
					__builder.AddAttribute(133, "HeaderTemplate", (RenderFragment)(__builder2 =>
					{
						__builder2.OpenComponent<HxCardTitle>(134);
						__builder2.AddAttribute(135, "ChildContent", (RenderFragment)(__builder3 =>
						{
							__builder3.AddContent(136, "Output Variables");
						}));
						__builder2.CloseComponent();
					}));
					__builder.AddAttribute(137, "BodyTemplate", (RenderFragment)(__builder2 =>
					{
						__builder2.OpenElement(138, "div");
						__builder2.AddAttribute(139, "class", "d-table");
						foreach (KeyValuePair<string, string> item2 in variables.OutputVariables)
						{
							__builder2.OpenElement(140, "div");
							__builder2.AddAttribute(141, "class", "d-table-row");
							__builder2.OpenElement(142, "div");
							__builder2.AddAttribute(143, "class", "d-table-cell text-muted pe-2 text-nowrap");
							__builder2.OpenElement(144, "pre");
							__builder2.AddAttribute(145, "class", "el-variable-name");
							__builder2.AddContent(146, item2.Key);
							__builder2.CloseElement();
							__builder2.CloseElement();
							__builder2.AddMarkupContent(147, "\n\t\t\t\t\t\t\t\t\t");
							__builder2.OpenElement(148, "div");
							__builder2.AddAttribute(149, "class", "d-table-cell text-nowrap");
							__builder2.AddContent(150, "= ");
							__builder2.AddContent(151, item2.Value);
							__builder2.CloseElement();
							__builder2.CloseElement();
						}
						__builder2.CloseElement();
					}));
					__builder.CloseComponent();
				}
			}
			// The Composition card is the last card. The test cell's composition fields are handed
			// to DynamicFieldViewer to render.
			__builder.OpenComponent<HxCard>(152);
			__builder.AddAttribute(153, "HeaderTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<HxCardTitle>(154);
				__builder2.AddAttribute(155, "ChildContent", (RenderFragment)(__builder3 =>
				{
					__builder3.AddContent(156, "Composition");
				}));
				__builder2.CloseComponent();
			}));
			__builder.AddAttribute(157, "BodyTemplate", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenComponent<DynamicFieldViewer>(158);
				__builder2.AddComponentParameter(159, "Fields", (object)execution.TestCell.Composition.Fields);
				__builder2.CloseComponent();
			}));
			__builder.CloseComponent();
			__builder.CloseElement();
			// Returns here so that the placeholder below is never added after the detail cards.
			return;
		}
		__builder.OpenElement(160, "div");
		__builder.AddAttribute(161, "class", "script-execution-details__container " + CssClass);
		__builder.OpenComponent<HxCard>(162);
		__builder.AddAttribute(163, "BodyTemplate", (RenderFragment)(__builder2 =>
		{
			__builder2.OpenElement(164, "span");
			// Guid.Empty shows the selection hint. Any other id shows the loading text until a
			// result with a non-null item is stored, and that includes results whose Item is null.
			__builder2.AddContent(165, ScriptExecutionId == Guid.Empty ? "No script execution selected." : "Loading script execution...");
			__builder2.CloseElement();
		}));
		__builder.CloseComponent();
		__builder.CloseElement();
	}

	/// <summary>
	/// Blazor calls this every time the parent supplies parameters. Comparing with the last id
	/// keeps a parent re-render with the same id from tearing down and rebuilding the
	/// subscriptions.
	/// </summary>
	protected override void OnParametersSet()
	{
		if (_lastScriptExecutionId != ScriptExecutionId)
		{
			SubscribeToScriptExecution();
			// Recorded after subscribing, so the next call sees the id that the current
			// subscriptions belong to.
			_lastScriptExecutionId = ScriptExecutionId;
		}

		base.OnParametersSet();
	}

	private void SubscribeToScriptExecution()
	{
		// The old subscriptions are ended and their data cleared before anything new starts. Until
		// the new results arrive, the component renders the loading placeholder instead of the
		// previous execution.
		_queryDisposable?.Dispose();
		_queryDisposable = null;
		_scriptExecution = null;
		_variablesQueryDisposable?.Dispose();
		_variablesQueryDisposable = null;
		_variables = null;

		// An empty id sends no query. The component only re-renders so the selection hint replaces
		// any earlier details.
		if (ScriptExecutionId == Guid.Empty)
		{
			StateHasChanged();
			return;
		}

		GetScriptExecutionQuery query = new()
		{
			ScriptExecutionId = ScriptExecutionId
		};

		// The Logger and the description text are handed to SubscribeResult along with the
		// callback. The callback keeps only result.Item, so every new result replaces the previous
		// one.
		_queryDisposable = MappedServerConnection.Subscribe(query)
		                                         .SubscribeResult(result =>
		                                         {
			                                         _scriptExecution = result.Item;
			                                         // Results may arrive outside the renderer's context,
			                                         // so the re-render is scheduled through InvokeAsync.
			                                         // The returned task is discarded rather than
			                                         // awaited.
			                                         _ = InvokeAsync(StateHasChanged);
		                                         }, Logger, "subscribe to script execution details");

		// A second, independent query for the same id. Its results can arrive before or after the
		// execution's, and BuildRenderTree copes with either order.
		GetScriptExecutionVariablesQuery variablesQuery = new()
		{
			ScriptExecutionId = ScriptExecutionId
		};

		_variablesQueryDisposable = MappedServerConnection.Subscribe(variablesQuery)
		                                                   .SubscribeResult(result =>
		                                                   {
			                                                   _variables = result.Item;
			                                                   _ = InvokeAsync(StateHasChanged);
		                                                   }, Logger, "subscribe to script execution variables");
	}

	/// <summary>
	/// Thin wrapper so every timestamp in the Timestamps card is formatted the same way. It accepts
	/// null, and what is shown for null depends on ToHumanDateTime.
	/// </summary>
	private string? FormatDate(DateTimeOffset? date)
	{
		return date.ToHumanDateTime();
	}

	/// <summary>
	/// Ends both subscriptions when the component is removed. The null-conditional calls cover the
	/// case where no query was ever subscribed, for example when only Guid.Empty was set.
	/// </summary>
	public void Dispose()
	{
		_queryDisposable?.Dispose();
		_variablesQueryDisposable?.Dispose();
	}
}
