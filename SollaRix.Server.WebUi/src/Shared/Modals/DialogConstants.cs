/*
 * Holds the keyboard-shortcut tooltip texts used by dialogs.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.TestCells.Contract;

namespace SollaRix.Server.WebUi.Shared.Modals;

public class DialogConstants
{
	public const string TooltipShortcutOk = "Press Ctrl+Enter to confirm";
	public const string TooltipShortcutCancel = "Press Esc to cancel";

	/// <summary>
	/// Returns the confirm tooltip only when autoConfirm is true. GetTooltipShortcutOk(false) gives
	/// an empty string, not null.
	/// </summary>
	public static string GetTooltipShortcutOk(bool autoConfirm)
	{
		return autoConfirm switch
		{
			true => TooltipShortcutOk,
			false => ""
		};
	}
}
