using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public partial class OptionDynamicFieldItem
{
	/// <summary>
	/// Options and the selected value come from this field, which the select binds to directly.
	/// </summary>
	[Parameter]
	public required OptionDynamicField Field { get; set; }

	/// <summary>
	/// Determines whether the field should be editable or is just for reading.
	/// </summary>
	[Parameter]
	public bool EditMode { get; set; }
}
