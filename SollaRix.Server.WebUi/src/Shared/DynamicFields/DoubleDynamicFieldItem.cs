/*
 * Code-behind for a Blazor component showing one double-valued dynamic field, taking the field and
 * an edit-mode flag as parameters.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.Controls.Inputs;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public partial class DoubleDynamicFieldItem : ComponentBase
{
	[Parameter]
	public required DoubleDynamicField? Field { get; set; }

	[Parameter]
	public bool EditMode { get; set; }

	/// <summary>
	/// True when the field's definition key begins with "Weight".
	/// </summary>
	private bool IsElectrodeWeight => Field.Definition.Key.StartsWith("Weight");

}
