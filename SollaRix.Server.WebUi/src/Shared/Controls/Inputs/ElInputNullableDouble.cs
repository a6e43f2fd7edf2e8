/*
 * Adapts a text input to a double? and shows null as empty text. Each parameter set formats the
 * current value into the text. Each committed edit is parsed and, if the result differs, stored
 * and reported through DoubleValueChanged.
 */
using System.Globalization;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Extensions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared.Controls.Inputs
{
	/// <summary>
	/// Input control for double? values (nullable double).
	/// Empty values will be set to null.
	/// </summary>
	public class ElInputNullableDouble : HxInputText
	{
		#region public parameters
		[Parameter] public required double?	DoubleValue			{ get; set; }
		[Parameter] public EventCallback<double?>	DoubleValueChanged	{ get; set; }
		#endregion

		#region private properties
		private		string			_stringValue			= string.Empty;
		#endregion

		#region constructor
		public ElInputNullableDouble()
		{
			InputMode			= InputMode.Decimal;
			BindEvent			= BindEvent.OnChange;
			ValueExpression		= () => _stringValue;
			ValueChanged		= EventCallback.Factory.Create<string>(this, OnValueChangedAsync);
		}
		#endregion

		#region OnParametersSet
		protected override void OnParametersSet()
		{
			// There is no Format parameter here, so default invariant formatting is used and null
			// becomes an empty string.
			_stringValue	= DoubleValue?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
			Value			= _stringValue;

			base.OnParametersSet();
		}
		#endregion

		#region OnValueChangedAsync
		private async Task OnValueChangedAsync(string obj)
		{
			_stringValue = obj;
			// Unlike the non-nullable input, a null parse result is stored and reported. Nullable
			// Equals treats two nulls as equal, so no event fires when both are null.
			if (!obj.ToDoubleOrNull().Equals(DoubleValue))
			{
				DoubleValue = obj.ToDoubleOrNull();
				await DoubleValueChanged.InvokeSafeAsync(DoubleValue).ConfigureAwait(false);
			}
		}
		#endregion
	}
}
