/*
 * Builds a ScopedLogger around an existing typed logger, with a two-entry dictionary that ties log
 * output to one script execution: "Scope" holds the execution Guid as text, and "LogFileName" is
 * that Guid prefixed with "script-execution-".
 */
using SollaRix.Server.Utils.Common.Logging;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Utils.Server.Logging;

/// <summary>
/// Extension methods to easily create a <see cref="ScopedLogger{T}"/>.
/// </summary>
public static class LoggerExtensions
{
	/// <summary>
	/// Creates a <see cref="ScopedLogger{T}"/> that wraps the given <paramref name="logger"/>, using the given <paramref name="scriptExecutionId"/>.
	/// </summary>
	/// <param name="scriptExecutionId">The ID of the script execution to which the logging data will belong.</param>
	public static ScopedLogger<T> CreateScopedLoggerForScriptExecution<T>(this ILogger<T> logger, Guid scriptExecutionId)
	{
		return new(logger, new Dictionary<string, object>()
		{
			{ "Scope", scriptExecutionId.ToString() },
			{ "LogFileName", $"script-execution-{scriptExecutionId}" },
		});
	}
}
