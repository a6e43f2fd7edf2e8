/*
 * Code-behind for a Blazor component given one dynamic field definition, which the required
 * parameter makes callers supply.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public partial class DynamicFieldName : ComponentBase
{
	[Parameter]
	public required DynamicFieldDefinition Definition { get; set; }
}
