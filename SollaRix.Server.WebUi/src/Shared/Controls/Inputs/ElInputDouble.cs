/*
 * Adapts a text input to a double. On each parameter set, DoubleValue is formatted into the shown
 * text. Each committed edit is parsed back, stored in DoubleValue and reported through
 * DoubleValueChanged. The base input's Value binding points at a private string, so the base
 * component only ever handles text.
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
	/// Input control for double values.
	/// </summary>
	public class ElInputDouble : HxInputText
	{
		#region public parameters
		[Parameter] public required double	DoubleValue			{ get; set; }
		[Parameter] public EventCallback<double>	DoubleValueChanged	{ get; set; }
		[Parameter] public string?			Format				{ get; set; }
		#endregion

		#region private properties
		private		string			_stringValue			= string.Empty;
		#endregion

		#region constructor
		public ElInputDouble()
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
			// With Format "F2", 3.14159 shows as "3.14", and the invariant culture keeps a dot as
			// the decimal separator.
			_stringValue	= DoubleValue.ToString(Format, CultureInfo.InvariantCulture);
			Value			= _stringValue;

			base.OnParametersSet();
		}
		#endregion

		#region OnValueChangedAsync
		private async Task OnValueChangedAsync(string obj)
		{
			_stringValue = obj;
			double? doubleValue = obj.ToDoubleOrNull();
			if (doubleValue == null)
			{
				// When parsing gives null, the old number stays and no change is reported.
				return;
			}
			if (DoubleValue != doubleValue)
			{
				DoubleValue = (double)doubleValue;
				await DoubleValueChanged.InvokeSafeAsync(DoubleValue).ConfigureAwait(false);
			}
		}
		#endregion
	}
}
