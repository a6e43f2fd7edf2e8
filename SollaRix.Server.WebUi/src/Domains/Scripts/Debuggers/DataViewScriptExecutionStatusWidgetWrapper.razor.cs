/*
 * Finds the single-cell data view for a script execution, subscribes to live updates of both that
 * data view and the execution, and renders debug panels from them. Each parameter set disposes
 * both earlier subscriptions, raises a load counter and runs one query; a result that arrives
 * after disposal or after a newer load is dropped. Each subscription callback stores its latest
 * item and queues a re-render through InvokeAsync, which dispatches it to the component's
 * synchronization context. The render counter, status widget and output-file view appear once the
 * data view arrives; watch expressions and the log also need the execution.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Controls.Disgnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Scripts.Debuggers
{
	public class DataViewScriptExecutionStatusWidgetWrapper : ComponentBase, IDisposable
	{
		private IDisposable? _subscription;
		private IDisposable? _scriptExecutionSubscription;
		/// <summary>
		/// Each load increments this and captures the new value; a query result is used only if the
		/// value is unchanged. Example: parameters are set twice in quick succession, giving
		/// versions 1 and 2, so the first result sees 2 ≠ 1 and returns without subscribing.
		/// </summary>
		private int _loadVersion;
		/// <summary>
		/// Set by Dispose so that a query still in flight returns at its check instead of
		/// subscribing.
		/// </summary>
		private bool _disposed;

		[Parameter]
		public string CssClass { get; set; } = "border p-2 rounded-1 bg-white";

		[Inject]
		private IMappedServerConnection MappedServerConnection { get; set; } = default!;

		[Inject]
		private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

		private DataViewDto? _dataView;

		[Parameter]
		public required Guid ScriptExecutionId { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Nothing renders until the data view subscription has delivered a value.
			if (_dataView == null)
			{
				return;
			}

			builder.OpenComponent<RenderCounter>(0);
			builder.AddComponentParameter(1, "Data1", (object)_dataView);
			builder.AddComponentParameter(2, "Data2", (object)ScriptExecutionId);
			builder.AddComponentParameter(3, "Key", "debug-sidebar");
			builder.CloseComponent();

			builder.OpenComponent<DataViewScriptExecutionStatusWidget>(4);
			builder.AddComponentParameter(5, "CssClass", "");
			builder.AddComponentParameter(6, "DataView", _dataView);
			builder.AddComponentParameter(7, "FocusOnScriptExecutionOrSlotId", (Guid?)ScriptExecutionId);
			builder.CloseComponent();

			builder.OpenComponent<OutputFileDebugView>(8);
			builder.AddComponentParameter(9, "DataView", _dataView);
			builder.AddComponentParameter(10, "ScriptExecutionId", ScriptExecutionId);
			builder.CloseComponent();

			// The execution comes from a separate subscription, so these panels can appear after
			// the data view panels.
			if (_loadedScriptExecution == null)
			{
				return;
			}

			builder.OpenComponent<WatchExpressionsView>(11);
			builder.AddComponentParameter(12, "ScriptExecutionId", ScriptExecutionId);
			builder.AddComponentParameter(13, "ScriptExecution", _loadedScriptExecution);
			builder.CloseComponent();

			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "flex-grow-1 d-flex flex-column");
			builder.OpenComponent<ScriptLogSmall>(16);
			builder.AddComponentParameter(17, "ScriptExecutionId", ScriptExecutionId);
			builder.AddComponentParameter(18, "ScriptExecution", _loadedScriptExecution);
			builder.CloseComponent();
			builder.CloseElement();
		}

		protected override async Task OnParametersSetAsync()
		{
			await base.OnParametersSetAsync();
			await LoadScriptExecutionAsync().ConfigureAwait(false);
		}

		private async Task LoadScriptExecutionAsync()
		{
			// Both old subscriptions are disposed first, so callbacks for an earlier
			// ScriptExecutionId stop overwriting the fields; the fields keep their old values
			// until new items arrive.
			_subscription?.Dispose();
			_scriptExecutionSubscription?.Dispose();
			var version = ++_loadVersion;

			var result = await ErrorHandledServerConnection.QueryAsync<DataViewResolveResult>(
					new GetSingleCellDataViewForScriptExecutionQuery { ScriptExecutionId = ScriptExecutionId })
				.ConfigureAwait(false);
			// Both conditions are checked after the await, because disposal or a newer load may
			// have happened while the query ran.
			if (_disposed || version != _loadVersion)
			{
				return;
			}

			// If no data view resolves, nothing is subscribed and the fields are cleared.
			if (result.Value == null)
			{
				_dataView = null;
				_loadedScriptExecution = null;
				return;
			}

			var query = new GetDataViewQuery { DataViewId = result.Value.DataViewId };
			// The two subscriptions are independent: each callback overwrites only its own field.
			_subscription = MappedServerConnection.Subscribe(query)
				.SubscribeResult(
					i =>
					{
						_dataView = i.Item;
						// The returned task is discarded, so the re-render is queued without the
						// callback waiting for it.
						_ = InvokeAsync(StateHasChanged);
					},
					"data view subscription");

			_scriptExecutionSubscription = MappedServerConnection.Subscribe(
					new GetScriptExecutionQuery { ScriptExecutionId = ScriptExecutionId })
				.SubscribeResult(
					i =>
					{
						_loadedScriptExecution = i.Item;
						_ = InvokeAsync(StateHasChanged);
					},
					"script execution subscription");
		}

		public void Dispose()
		{
			// The flag is set before disposing, so a pending load stops at its check and does not
			// create subscriptions that nothing would dispose.
			_disposed = true;
			_subscription?.Dispose();
			_scriptExecutionSubscription?.Dispose();
		}

		private ScriptExecutionDto? _loadedScriptExecution;
	}
}
