/*
 * Joins sequences of unsigned 16-bit numbers or of strings into one string, with a given separator
 * or with ", ", which the comma forms pass to the separator forms.
 */
using System;
using System.Collections.Generic;

namespace NorraVio.Core.Extensions;

public static class ListExtensions
{
	public static string JoinBy(this IEnumerable<UInt16> source, string separator)
	{
		return string.Join(separator, source);
	}

	public static string JoinByComma(this IEnumerable<UInt16> source)
	{
		// {1, 2, 3} gives "1, 2, 3"; an empty source gives no text.
		return source.JoinBy(", ");
	}

	public static string JoinBy(this IEnumerable<string> source, string separator)
	{
		return string.Join(separator, source);
	}

	/// <summary>
	/// A null element adds no text, so {"a", null} gives "a, ".
	/// </summary>
	public static string JoinByComma(this IEnumerable<string> source)
	{
		return source.JoinBy(", ");
	}
}
