/*
 * Adapts a text input to an int. Each parameter set formats IntegerValue into the shown text. Each
 * committed edit is parsed back, stored in IntegerValue and reported through IntegerValueChanged.
 * Only the private string is bound to the base input's Value.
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
	/// Input control for integer values.
	/// </summary>
	public class ElInputInteger : HxInputText
	{
		#region public parameters
		[Parameter] public required int		IntegerValue		{ get; set; }
		[Parameter] public EventCallback<int> IntegerValueChanged { get; set; }
		[Parameter] public string?			Format				{ get; set; }
		#endregion

		#region private properties
		private		string			_stringValue			= string.Empty;
		#endregion

		#region constructor
		public ElInputInteger()
		{
			InputMode			= InputMode.Numeric;
			BindEvent			= BindEvent.OnChange;
			ValueExpression		= () => _stringValue;
			ValueChanged		= EventCallback.Factory.Create<string>(this, OnValueChangedAsync);
		}
		#endregion

		#region OnParametersSet
		protected override void OnParametersSet()
		{
			// Format "D3" shows 7 as "007", while a null Format gives plain invariant digits.
			_stringValue	= IntegerValue.ToString(Format, CultureInfo.InvariantCulture);
			Value			= _stringValue;

			base.OnParametersSet();
		}
		#endregion

		#region OnValueChangedAsync
		private async Task OnValueChangedAsync(string s)
		{
			_stringValue = s;
			int? intValue = s.ToIntegerOrNull();
			if (intValue == null)
			{
				// When parsing gives null, IntegerValue keeps its old value and no event is
				// raised.
				return;
			}
			// Comparing first keeps re-entering the current number, such as "7" over an unchanged
			// 7, from raising IntegerValueChanged.
			if (IntegerValue != intValue)
			{
				IntegerValue = (int)intValue;
				await IntegerValueChanged.InvokeSafeAsync(IntegerValue).ConfigureAwait(false);
			}
		}
		#endregion
	}
}
