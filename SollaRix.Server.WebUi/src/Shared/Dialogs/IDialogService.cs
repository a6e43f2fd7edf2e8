/*
 * Dialogs are registered by request and result type, then shown from a request whose result type
 * fixes the returned result.
 */
namespace SollaRix.Server.WebUi.Shared.Dialogs;

public interface IDialogService
{
	void RegisterDialog<TRequest, TResult>(IDialog<TRequest, TResult> dialog)
		where TRequest : IDialogRequest<TResult>;

	Task<IElDialogResult<TResult>> ShowDialogAsync<TResult>(IDialogRequest<TResult> request);
}
