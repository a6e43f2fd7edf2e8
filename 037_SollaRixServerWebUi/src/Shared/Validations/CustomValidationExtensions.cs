using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Shared.Validations;

/// <summary>
/// Marks an input that is bound through another expression than the validated field (a select of
/// items, a picker) as invalid when the form holds messages for that field.
/// </summary>
public static class CustomValidationExtensions
{
	public static string? GetBootstrapIsInvalidCssForFieldExpression<T>(EditContext? editContext, Expression<Func<T>>? fieldExpression) =>
		editContext is not null && fieldExpression is not null && editContext.GetValidationMessages(FieldIdentifier.Create(fieldExpression)).Any()
			? "is-invalid"
			: null;
}
