using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common;
using Havit.Blazor.Components.Web;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls;

public partial class LeanExperimentState
{
	[Parameter]
	public required LeanExperimentDto LeanExperimentDto { get; set; }

	[Parameter]
	public string? CssClass { get; set; }

	/// <summary>
	/// Starting and Running share the success color and Deleting gets the danger color. Every other
	/// state, including Creation and Finished, gets no color class and keeps the surrounding text
	/// color.
	/// </summary>
	private string GetColorAndTextClass() {
		var leftBorderClass = "";

		return LeanExperimentDto.CalculatedExperimentState switch
		{
			CalculatedExperimentState.Starting => $"el-color-success {leftBorderClass}",
			CalculatedExperimentState.Running  => $"el-color-success {leftBorderClass}",
			CalculatedExperimentState.Deleting => $"el-color-danger {leftBorderClass}",
			_                                  => leftBorderClass ?? ""
		};
	}

	/// <summary>
	/// Running differs from Starting only by the solid variant of the same play icon. Any state not
	/// listed maps to FontAwesomeIcon.Null.
	/// </summary>
	private FontAwesomeIcon GetIcon() => LeanExperimentDto.CalculatedExperimentState switch
	{
		CalculatedExperimentState.Creation  => FontAwesomeIcon.FlaskGear,
		CalculatedExperimentState.Starting  => FontAwesomeIcon.Play,
		CalculatedExperimentState.Running   => FontAwesomeIcon.Play.MakeSolid(),
		CalculatedExperimentState.Finished  => FontAwesomeIcon.Check,
		CalculatedExperimentState.Deleting  => FontAwesomeIcon.TrashCan,
		_                                   => FontAwesomeIcon.Null
	};
}
