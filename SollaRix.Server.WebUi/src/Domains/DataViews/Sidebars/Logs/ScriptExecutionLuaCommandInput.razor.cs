/*
 * Sends Lua commands to a running script execution and keeps a shell-like command history in
 * browser local storage. The history is loaded after the first render. Enter sends the current
 * text through the server connection, and on success the command is appended to the history and
 * saved. ArrowUp and ArrowDown walk the history, filtered by whatever was typed when browsing
 * began. The navigation, send and history-item methods share the index, draft and prefix fields,
 * and an index of -1 means the user is not browsing.
 */
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Logs;

public partial class ScriptExecutionLuaCommandInput
{
	private string _luaCommand = "";
	private readonly List<string> _history = [];
	private int _historyIndex = -1;
	/// <summary>
	/// Text typed before browsing began, restored when navigation walks off either end of the list.
	/// </summary>
	private string _draftBeforeHistory = string.Empty;
	/// <summary>
	/// Entries must start with this text, ignoring case, to be shown while browsing; a blank prefix
	/// matches every entry.
	/// </summary>
	private string _historyPrefix = string.Empty;
	private readonly string _id = App.GenerateComponentId();
	private bool _processing = false;
	private const int MaxHistoryEntries = 100;

	private Havit.Blazor.Components.Web.Bootstrap.HxInputTextArea? _textAreaElement;

	private string HistoryStorageKey => "ide/lua/command/history";

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// JS interop is only usable once the component has rendered, so local storage is read
		// here.
		if (firstRender)
		{
			var history = await JsRuntime.LoadFromLocalStorageByKeyAsync<List<string>>(HistoryStorageKey).ConfigureAwait(false);

			if (history is not null && history.Count > 0)
			{
				_history.Clear();
				_history.AddRange(history);
				StateHasChanged();
			}
		}
	}

	private async Task HandleKeyDownAsync(KeyboardEventArgs args)
	{
		// Keys are ignored while a send is in flight.
		if (_processing)
		{
			return;
		}

		switch (args.Key)
		{
			case "Enter" or "NumpadEnter":
				await OnSendAsync().ConfigureAwait(false);
				break;
			case "ArrowUp":
				NavigateHistory(-1);
				break;
			case "ArrowDown":
				NavigateHistory(1);
				break;
		}
	}

	private async Task LoadHistoryItem(string historyItem)
	{
		_luaCommand = historyItem;
		_historyIndex = -1;
		_draftBeforeHistory = string.Empty;
		_historyPrefix = string.Empty;
		StateHasChanged();

		if (_textAreaElement is not null)
		{
			await Task.Delay(10).ConfigureAwait(false);
			await _textAreaElement.FocusAsync().ConfigureAwait(false);
		}
	}

	private async Task OnSendAsync()
	{
		if (_processing || _luaCommand.IsNullOrWhiteSpace())
		{
			return;
		}

		_processing = true;
		StateHasChanged();
		// Snapshot of the text, so that edits made during the await do not change what is stored
		// in history.
		var commandText = _luaCommand;

		try
		{
			if (await ServerConnection.ExecuteAsync(new ExecuteLuaDuringScriptExecutionCommand
			    {
				    ScriptExecutions = new[]
				    {
					    new ScriptExecutionActionTarget
					    {
						    ScriptExecutionId = ScriptExecution.Id,
						    ScriptExecutionAttempt = ScriptExecution.Attempt,
						    ExperimentId = ScriptExecution.Experiment.ExperimentId,
						    CellGroupId = ScriptExecution.Experiment.ExperimentCellGroupId,
						    ControllerId = ScriptExecution.Channel.ControllerId,
					    },
				    },
				    Lua = commandText,
			    }, "Execute lua on running script").ConfigureAwait(false))
			{
				// Reached only when ExecuteAsync reports success; on failure the text stays in the
				// box for retry.
				await AddToHistoryAsync(commandText).ConfigureAwait(false);
				_luaCommand = "";
				_draftBeforeHistory = string.Empty;
				_historyPrefix = string.Empty;
				_historyIndex = -1;
			}
		}
		finally
		{
			// Cleared whatever the outcome, re-enabling input.
			_processing = false;
		}
	}

	private void NavigateHistory(int step)
	{
		if (_history.Count == 0)
		{
			return;
		}

		if (_historyIndex == -1)
		{
			_draftBeforeHistory = _luaCommand;
			_historyPrefix = _luaCommand;
		}

		var prefix = _historyPrefix;
		// Starting at Count makes the first ArrowUp land on the newest entry, e.g. with [a, b, c]
		// index 3 becomes 2, which is "c".
		var index = _historyIndex == -1 ? _history.Count : _historyIndex;

		// At most Count steps are tried; if none match, the command text is left unchanged.
		for (int attempts = 0; attempts < _history.Count; attempts++)
		{
			index += step;

			// Example: ArrowDown on the newest entry makes the index equal Count, which leaves
			// browsing and restores the draft.
			if (index < 0 || index >= _history.Count)
			{
				_historyIndex = -1;
				_luaCommand = _draftBeforeHistory;
				_historyPrefix = string.Empty;
				StateHasChanged();
				return;
			}

			if (prefix.IsNullOrWhiteSpace() || _history[index].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				_historyIndex = index;
				_luaCommand = _history[_historyIndex];
				StateHasChanged();
				return;
			}
		}
	}

	private async Task AddToHistoryAsync(string commandText)
	{
		if (commandText.IsNullOrWhiteSpace())
		{
			return;
		}

		// A repeated command moves to the end instead of appearing twice.
		if (_history.Contains(commandText))
		{
			_history.Remove(commandText);
		}

		_history.Add(commandText);

		// A single removal is enough, because each call adds at most one entry.
		if (_history.Count > MaxHistoryEntries)
		{
			_history.RemoveAt(0);
		}

		await JsRuntime.StoreInLocalStorageByKeyAsync(HistoryStorageKey, _history).ConfigureAwait(false);
		_historyIndex = -1;
		_draftBeforeHistory = string.Empty;
		_historyPrefix = string.Empty;
	}

	[Parameter]
	public required ScriptExecutionDto ScriptExecution { get; set; }

	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;
}
