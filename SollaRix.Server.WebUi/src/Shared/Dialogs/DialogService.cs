namespace SollaRix.Server.WebUi.Shared.Dialogs;

/// <summary>A request that opens the dialog registered for its type and yields a TResult.</summary>
public interface IDialogRequest<TResult>
{
}

/// <summary>
/// Registry of the dialogs on the current page, keyed by request type; a dialog registered later
/// for the same request type replaces the earlier one.
/// </summary>
public class DialogService : IDialogService
{
	private readonly Dictionary<Type, Func<object, Task<object>>> _dialogs = new();

	public void RegisterDialog<TRequest, TResult>(IDialog<TRequest, TResult> dialog)
		where TRequest : IDialogRequest<TResult>
	{
		_dialogs[typeof(TRequest)] = async request => await dialog.OpenAsync((TRequest)request).ConfigureAwait(false);
	}

	public async Task<IElDialogResult<TResult>> ShowDialogAsync<TResult>(IDialogRequest<TResult> request)
	{
		if (!_dialogs.TryGetValue(request.GetType(), out var open))
			throw new InvalidOperationException($"No dialog is registered for {request.GetType().Name}");
		return (IElDialogResult<TResult>)await open(request).ConfigureAwait(false);
	}
}
