using SollaRix.Server.WebUi.Shared.Modals;

namespace SollaRix.Server.WebUi.Shared.Dialogs.Hosted;

/// <summary>
/// Opens dialogs that are not placed on a page: the dialog component is rendered by the
/// HostedDialogHost of the layout while it is open, and the returned task completes when it closes.
/// </summary>
public class HostedDialogService
{
	private readonly List<HostedDialogEntry> _dialogs = new();

	/// <summary>Raised when a dialog opens or closes, so the host renders the open ones.</summary>
	public event Action? Changed;

	public IReadOnlyList<HostedDialogEntry> Dialogs => _dialogs;

	public Task<IElDialogResult<TResult>> ShowAsync<TDialog, TParam, TResult>(TParam param)
		where TDialog : HostedDialogBase<TParam, TResult>
	{
		var completion = new TaskCompletionSource<IElDialogResult<TResult>>();
		HostedDialogEntry entry = null!;
		entry = new HostedDialogEntry(typeof(TDialog), new Dictionary<string, object?>
		{
			[nameof(HostedDialogBase<TParam, TResult>.Param)] = param,
			[nameof(HostedDialogBase<TParam, TResult>.OnClosed)] = (Action<bool, TResult>)((successful, value) =>
			{
				_dialogs.Remove(entry);
				Changed?.Invoke();
				completion.TrySetResult(new ElDialogResult<TResult> { Successful = successful, Value = value });
			}),
		});
		_dialogs.Add(entry);
		Changed?.Invoke();
		return completion.Task;
	}
}

public record HostedDialogEntry(Type DialogType, IDictionary<string, object?> Parameters);
