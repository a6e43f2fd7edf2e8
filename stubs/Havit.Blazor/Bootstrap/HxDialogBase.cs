// Stand-in for Havit.Blazor: a dialog component built around the HxModal it renders into `modal`.
using Microsoft.AspNetCore.Components;

namespace Havit.Blazor.Components.Web.Bootstrap;

public abstract class HxDialogBase<TResult> : ComponentBase
{
	protected HxModal modal;

	private TaskCompletionSource<DialogResult<TResult>> _result;

	/// <summary>Shows the modal and completes when it is hidden: with the value given to HideAsync, else as cancelled.</summary>
	public async Task<DialogResult<TResult>> ShowAsync()
	{
		var result = new TaskCompletionSource<DialogResult<TResult>>(TaskCreationOptions.RunContinuationsAsynchronously);
		_result = result;
		modal.ClosedInternal = () =>
		{
			result.TrySetResult(DialogResult<TResult>.CreateCancelled());
			return Task.CompletedTask;
		};
		await modal.ShowAsync();
		return await result.Task;
	}

	protected Task HideAsync(TResult value)
	{
		_result?.TrySetResult(DialogResult<TResult>.CreateSuccessful(value));
		return modal.HideAsync();
	}

	protected Task HideAsCancelledAsync()
	{
		_result?.TrySetResult(DialogResult<TResult>.CreateCancelled());
		return modal.HideAsync();
	}
}

public class DialogResult<TValue>
{
	public bool Successful { get; private init; }
	public bool Cancelled => !Successful;
	public TValue Value { get; private init; }

	public static DialogResult<TValue> CreateSuccessful(TValue value) => new() { Successful = true, Value = value };
	public static DialogResult<TValue> CreateCancelled() => new();
}

public class ModalHidingEventArgs
{
	public bool Cancel { get; set; }
}
