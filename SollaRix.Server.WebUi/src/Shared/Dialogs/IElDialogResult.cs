/*
 * Pairs a success flag with the value the dialog returned.
 */
namespace SollaRix.Server.WebUi.Shared.Dialogs;

public interface IElDialogResult<TResult>
{
	public bool Successful { get; }
	public TResult Value { get; }
}
