/*
 * Turns a value plus an async cleanup delegate into an IAsyncDisposable: Create captures the value
 * in a closure for the private constructor, and DisposeAsync awaits that delegate on the value.
 */
namespace SollaRix.Server.Utils.Server.Disposables;

public class DelegateAsyncDisposable : IAsyncDisposable
{
    private readonly Func<Task> _disposeAsync;

    private DelegateAsyncDisposable(Func<Task> disposeAsync)
    {
        _disposeAsync = disposeAsync ?? throw new ArgumentNullException(nameof(disposeAsync));
    }

    public static IAsyncDisposable Create<T>(T value, Func<T, Task> disposeAsync)
    {
        return new DelegateAsyncDisposable(() => disposeAsync(value));
    }

    public async ValueTask DisposeAsync()
    {
        await _disposeAsync().ConfigureAwait(false);
    }
}
