namespace SollaRix.Server.Domain.Measurements.Requests;

using System;
using Contract.ScriptLogs;

/// <summary>
/// Extension methods for converting log severity strings to <see cref="LogSeverity"/> values.
/// </summary>
public static class LogSeverityExtensions
{
	/// <summary>
	/// Converts a log severity string to <see cref="LogSeverity"/>.
	/// </summary>
	/// <param name="severity">The log severity string.</param>
	/// <returns>The corresponding <see cref="LogSeverity"/> value, defaulting to Debug.</returns>
	public static LogSeverity ToLogSeverity(
		this string? severity)
	{
		// Matching ignores case, so "error" and "Error" both give Error. Null, empty or unknown
		// text such as "TRACE" or "WARN" falls to Debug instead of throwing, so bad input is
		// lowered in severity rather than rejected.
		return severity?.ToUpperInvariant() switch
		{
			"ERROR" => LogSeverity.Error,
			"WARNING" => LogSeverity.Warning,
			"INFO" => LogSeverity.Info,
			_ => LogSeverity.Debug,
		};
	}

	/// <summary>
	/// Converts a <see cref="LogSeverity"/> to its standard log level string.
	/// </summary>
	/// <param name="severity">The log severity.</param>
	/// <returns>The standard log level string.</returns>
	public static string ToLogLevelString(
		this LogSeverity severity)
	{
		// This is the inverse of ToLogSeverity for the four named levels, and each string here
		// round-trips back to the same value. Any other enum value throws, so a new LogSeverity
		// member needs a case both here and in ToLogSeverity.
		return severity switch
		{
			LogSeverity.Debug => "DEBUG",
			LogSeverity.Info => "INFO",
			LogSeverity.Warning => "WARNING",
			LogSeverity.Error => "ERROR",
			_ => throw new ArgumentOutOfRangeException(nameof(severity), severity, null),
		};
	}
}
