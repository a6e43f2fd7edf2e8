/*
 * Manages toast notifications. Each add or show method returns a Guid that CloseToast accepts.
 * Toasts exposes the toast instances, and OnChange is an event that subscribers attach to.
 */
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.Toasts;

public interface IToastService
{
	void ClearAll();

	// Success toast methods
	Guid AddSuccess(string message);

	/// <summary>
	/// The default durations grow with severity: success 3000, info 5000, warning 6000 and error
	/// 8000.
	/// </summary>
	Guid AddSuccess(
		string title,
		string message,
		int duration = 3000);

	// Error toast methods
	Guid AddError(string message);

	Guid AddError(
		string title,
		string message,
		int duration = 8000);

	// Warning toast methods
	Guid AddWarning(string message);

	Guid AddWarning(
		string title,
		string message,
		int duration = 6000);

	// Information toast methods
	Guid AddInfo(string message);

	Guid AddInfo(
		string title,
		string message,
		int duration = 5000);

	// Generic methods
	event Action? OnChange;

	IEnumerable<ToastInstance> Toasts { get; }

	Guid ShowToast(
		string title,
		string message,
		ToastType type = ToastType.Info,
		int duration = 5000);

	/// <summary>
	/// Takes a component type instead of a title and message; both parameters and duration are
	/// optional.
	/// </summary>
	Guid ShowCustomToast<TComponent>(
		Dictionary<string, object?>? parameters = null,
		int? duration = null)
		where TComponent : IComponent;

	void CloseToast(Guid id);
}
