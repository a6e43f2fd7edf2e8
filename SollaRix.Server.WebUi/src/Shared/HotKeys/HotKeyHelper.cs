/*
 * Turns hot-key text into a display string by swapping key names for symbols.
 */
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Shared.HotKeys
{
	public class HotKeyHelper
	{
		public const string BackspaceSymbol = "\u232B"; //⌫
		public const string ArrowUpSymbol = "\U0001F809"; //🠉
		public const string ArrowDownSymbol = "\U0001F80B"; //🠋
		public const string ArrowLeftSymbol = "\U0001F808"; //🠈
		public const string ArrowRightSymbol = "\U0001F80A"; //🠊
		public const string EnterSymbol = "\u23CE"; //⏎
		public const string DeleteSymbol = "DEL";

		public static string ToDisplayName(string hotKey)
		{
			// Blank input skips the replacements and is returned as given.
			if (hotKey.IsNullOrWhiteSpace())
			{
				return hotKey;
			}

			// Replace is case-sensitive, so only lowercase names match; e.g. "ctrl+arrowup"
			// becomes "ctrl+" followed by ArrowUpSymbol, while "ArrowUp" stays unchanged.
			return hotKey.Replace("backspace", BackspaceSymbol)
				.Replace("arrowup", ArrowUpSymbol)
				.Replace("arrowdown", ArrowDownSymbol)
				.Replace("arrowleft", ArrowLeftSymbol)
				.Replace("arrowright", ArrowRightSymbol)
				.Replace("enter", EnterSymbol)
				.Replace("delete", DeleteSymbol);
		}
	}
}
