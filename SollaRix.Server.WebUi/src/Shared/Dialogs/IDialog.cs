/*
 * A dialog opened from a typed request; the constraint binds the request type to the result type.
 */
namespace SollaRix.Server.WebUi.Shared.Dialogs;

public interface IDialog<TRequest, TResult>
	where TRequest : IDialogRequest<TResult>
{
	Task<IElDialogResult<TResult>> OpenAsync(TRequest request);
}
