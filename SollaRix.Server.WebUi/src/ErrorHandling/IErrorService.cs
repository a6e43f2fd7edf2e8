/*
 * Turns server call results into toasts for the user, plus warning or error log lines. A command
 * result yields a failure, warning or success toast built from its reason messages. A typed result
 * is reported only when it fails. Plain messages and exceptions go straight to an error or success
 * toast.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.WebUi.Shared.Toasts;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.ErrorHandling;

/// <summary>Shows the outcome of server calls to the user.</summary>
public interface IErrorService
{
	void LogResult(ICommandResultDto result, string description);
	void LogResult<T>(Result<T> result);
	void LogResultIfError<T>(Result<T> result);
	void LogSuccess(string message);
	void LogError(string message);
	void LogError(Exception exception);
}

/// <summary>
/// Errors and warnings become toasts (and log lines); a command's success is toasted with its
/// description, a query's success stays silent.
/// </summary>
public class ErrorService : IErrorService
{
	private readonly IToastService _toastService;
	private readonly ILogger<ErrorService> _logger;

	public ErrorService(IToastService toastService, ILogger<ErrorService> logger)
	{
		_toastService = toastService;
		_logger = logger;
	}

	public void LogResult(ICommandResultDto result, string description)
	{
		var reason = result.GetReasonForCompatibility();
		// Only non-blank reason messages are joined, with commas; no reason gives an empty string.
		var messages = string.Join(", ", reason?.Messages.Select(m => m.Message).Where(m => !string.IsNullOrWhiteSpace(m)) ?? []);
		// A result without an error but with messages becomes a warning; without messages it is a
		// success.
		if (result.HasErrorForCompatibility())
		{
			_logger.LogWarning("Failed: {Description}. {Messages}", description, messages);
			_toastService.AddError($"Failed: {description}. {messages}");
		}
		else if (messages.Length > 0)
			_toastService.AddWarning($"Warning: {description}. {messages}");
		else
			_toastService.AddSuccess($"Successful: {description}");
	}

	/// <summary>
	/// A successful typed result shows nothing.
	/// </summary>
	public void LogResult<T>(Result<T> result) => LogResultIfError(result);

	public void LogResultIfError<T>(Result<T> result)
	{
		if (!result.HasError) return;
		var text = result.ErrorReason!.ToString();
		_logger.LogWarning("{Reason}", text);
		_toastService.AddError(text);
	}

	public void LogSuccess(string message) => _toastService.AddSuccess(message);

	public void LogError(string message)
	{
		_logger.LogWarning("{Message}", message);
		_toastService.AddError(message);
	}

	public void LogError(Exception exception)
	{
		_logger.LogError(exception, "Unhandled error");
		// The full exception goes to the log, while the toast shows only its message.
		_toastService.AddError(exception.Message);
	}
}
