/*
 * Flattens an exception and its InnerException chain, outermost first, into plain messages or into
 * a Reason of error-level entries, with an optional leading message.
 */
using System;
using NorraVio.Core.Reasons;
using System.Collections.Generic;

namespace NorraVio.Core.Extensions;

public static class ExceptionExtensions
{
	public static string[] GetExceptionMessages(this Exception ex, string? firstMessage = null)
	{
		List<string> exceptionMessages = new List<string>();
		if(!string.IsNullOrWhiteSpace(firstMessage))
			exceptionMessages.Add(firstMessage);

		// Only InnerException is followed, so an AggregateException contributes just its first
		// inner exception; "Save failed" plus an outer exception wrapping one inner exception
		// yields three messages.
		while (ex != null)
		{
			exceptionMessages.Add(ex.Message);
			ex = ex.InnerException;
		}

		return exceptionMessages.ToArray();
	}

	public static Reason GetExceptionReason(this Exception ex, string? firstMessage = null)
	{
		List<ReasonMessage> exceptionMessages = new List<ReasonMessage>();
		if (!string.IsNullOrWhiteSpace(firstMessage))
			exceptionMessages.Add(new ReasonMessage("string", firstMessage, null, null, ValidationErrorEnumeration.Error));

		while (ex != null)
		{
			// Each entry is labelled with the exception's full type name, or with the fallback
			// text when FullName is null.
			exceptionMessages.Add(new ReasonMessage(ex.GetType().FullName ?? "no type for exception", ex.Message, null, null, ValidationErrorEnumeration.Error));
			ex = ex.InnerException;
		}

		return new Reason(exceptionMessages.ToArray());
    }
}
