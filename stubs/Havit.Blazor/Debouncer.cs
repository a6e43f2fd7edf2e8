// Stand-in for Havit.Blazor: runs only the last of calls that come within the delay.
namespace Havit.Blazor.Components.Web;

public sealed class Debouncer : IDisposable
{
	private CancellationTokenSource _pending;

	/// <summary>Waits the delay, then runs the action, unless another call comes first: that one cancels this.</summary>
	public async Task DebounceAsync(int millisecondsDelay, Func<CancellationToken, Task> actionAsync)
	{
		var cts = new CancellationTokenSource();
		Interlocked.Exchange(ref _pending, cts)?.Cancel();
		try
		{
			await Task.Delay(millisecondsDelay, cts.Token).ConfigureAwait(false);
			await actionAsync(cts.Token).ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (cts.IsCancellationRequested)
		{
		}
	}

	public void Dispose() => _pending?.Cancel();
}
