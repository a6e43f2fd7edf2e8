using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Shared.Validations;

public static class CustomValidationExtensions
{
	/// <summary>
	/// "is-invalid" when the edit context holds a message for the field the expression names, so an
	/// input whose own value expression differs is still marked; empty without context or expression.
	/// </summary>
	public static string GetBootstrapIsInvalidCssForFieldExpression<TValue>(EditContext? editContext, Expression<Func<TValue>>? fieldExpression)
	{
		if (editContext is null || fieldExpression is null)
			return string.Empty;
		return editContext.GetValidationMessages(FieldIdentifier.Create(fieldExpression)).Any() ? "is-invalid" : string.Empty;
	}
}
