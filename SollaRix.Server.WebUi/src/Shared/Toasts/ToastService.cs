/*
 * Holds the list of toasts on screen and tells listeners through OnChange whenever it changes.
 * Every add goes through Add, which stores the toast, raises OnChange and, for a positive
 * duration, schedules CloseToast on the thread pool. Custom toasts carry a component type and
 * parameters instead of text and, without a duration, stay until they are closed. CustomToastBase
 * lets such a component close itself or start its own cancellable timer.
 */
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.Toasts;

/// <summary>One shown toast: plain text, or a component with its parameters.</summary>
public record ToastInstance(Guid Id, string Title, string Message, ToastType Type, Type? ComponentType = null,
	Dictionary<string, object?>? Parameters = null);

/// <summary>Keeps the shown toasts; each one is removed when its duration ends or it is closed.</summary>
public class ToastService : IToastService
{
	/// <summary>
	/// The list is the lock object for every read and write, because timers close toasts from
	/// thread-pool threads.
	/// </summary>
	private readonly List<ToastInstance> _toasts = new();

	public event Action? OnChange;

	public IEnumerable<ToastInstance> Toasts
	{
		// Returns a copy taken under the lock, so callers can enumerate it while toasts are added
		// or closed.
		get { lock (_toasts) return _toasts.ToArray(); }
	}

	public void ClearAll()
	{
		lock (_toasts) _toasts.Clear();
		OnChange?.Invoke();
	}

	public Guid AddSuccess(string message) => AddSuccess("Success", message);
	public Guid AddSuccess(string title, string message, int duration = 3000) => ShowToast(title, message, ToastType.Success, duration);
	public Guid AddError(string message) => AddError("Error", message);
	public Guid AddError(string title, string message, int duration = 8000) => ShowToast(title, message, ToastType.Danger, duration);
	public Guid AddWarning(string message) => AddWarning("Warning", message);
	public Guid AddWarning(string title, string message, int duration = 6000) => ShowToast(title, message, ToastType.Warning, duration);
	public Guid AddInfo(string message) => AddInfo("Information", message);
	public Guid AddInfo(string title, string message, int duration = 5000) => ShowToast(title, message, ToastType.Info, duration);

	public Guid ShowToast(string title, string message, ToastType type = ToastType.Info, int duration = 5000)
		=> Add(new ToastInstance(Guid.NewGuid(), title, message, type), duration);

	public Guid ShowCustomToast<TComponent>(Dictionary<string, object?>? parameters = null, int? duration = null)
		where TComponent : IComponent
		=> Add(new ToastInstance(Guid.NewGuid(), "", "", ToastType.Info, typeof(TComponent), parameters), duration);

	public void CloseToast(Guid id)
	{
		lock (_toasts) _toasts.RemoveAll(t => t.Id == id);
		// OnChange is raised outside the lock, and also when no toast had that id, for example
		// when a timer fires after the user already closed the toast.
		OnChange?.Invoke();
	}

	private Guid Add(ToastInstance toast, int? duration)
	{
		lock (_toasts) _toasts.Add(toast);
		OnChange?.Invoke();
		// A null, zero or negative duration schedules nothing, so the toast stays until CloseToast
		// or ClearAll; a duration of 3000 closes it about three seconds later.
		if (duration is > 0)
			_ = Task.Delay(duration.Value).ContinueWith(_ => CloseToast(toast.Id), TaskScheduler.Default);
		return toast.Id;
	}
}

/// <summary>Base of a toast component shown by ShowCustomToast; it closes itself through the service.</summary>
public abstract class CustomToastBase : ComponentBase, IDisposable
{
	private CancellationTokenSource? _autoClose;

	[Parameter] public Guid ToastId { get; set; }

	[Inject] protected IToastService ToastService { get; set; } = null!;

	protected Task CloseAsync()
	{
		ToastService.CloseToast(ToastId);
		return Task.CompletedTask;
	}

	protected Task StartAutoCloseAsync(int milliseconds)
	{
		// Cancelling the previous source means only the latest timer can close the toast.
		_autoClose?.Cancel();
		var cancellation = _autoClose = new CancellationTokenSource();
		// A cancelled delay still runs the continuation, which is why the continuation checks
		// IsCanceled before closing.
		_ = Task.Delay(milliseconds, cancellation.Token)
			.ContinueWith(t => { if (!t.IsCanceled) ToastService.CloseToast(ToastId); }, TaskScheduler.Default);
		return Task.CompletedTask;
	}

	public void Dispose()
	{
		_autoClose?.Cancel();
	}
}
