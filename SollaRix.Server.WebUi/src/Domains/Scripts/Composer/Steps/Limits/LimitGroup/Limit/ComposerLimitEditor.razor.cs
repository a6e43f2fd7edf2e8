using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.Limit;

/// <summary>
/// One condition row of a limit group: how it joins the previous row, the field, the comparison
/// and the value. The first row of a group has no joining operator.
/// </summary>
public partial class ComposerLimitEditor
{
	private static readonly ComposerLimitLogicalOperator[] LogicalOperators =
		[ComposerLimitLogicalOperator.And, ComposerLimitLogicalOperator.Or];

	private static readonly ComposerLimitOperator[] ComparisonOperators =
		[ComposerLimitOperator.GreaterThan, ComposerLimitOperator.LessThan];

	[Parameter, EditorRequired]
	public required ComposerLimit Limit { get; set; }

	[Parameter]
	public EventCallback<ComposerLimit> LimitChanged { get; set; }

	[Parameter]
	public bool IsFirst { get; set; }

	private string Unit => LimitConstants.LimitInputFields.FirstOrDefault(f => f.Name == Limit.FieldName)?.Unit ?? string.Empty;

	private async Task OnLimitChangedAsync() => await LimitChanged.InvokeAsync(Limit);
}
