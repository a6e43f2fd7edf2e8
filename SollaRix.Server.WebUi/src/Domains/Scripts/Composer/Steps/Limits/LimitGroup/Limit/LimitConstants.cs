/*
 * Lists the quantities a limit can test, each paired with the unit text shown beside it. One of
 * them, step_t, is the default field for a new limit in the group editor.
 */
namespace SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.Limit;

public static class LimitConstants
{
	/// <summary>
	/// The second argument is empty for unitless entries such as cycle_n, EffQ and EIS_finished;
	/// the units are as written, so Wd is listed in As.
	/// </summary>
	public static LimitField[] LimitInputFields =
	[
		new("t", "s"),
		new("step_t", "s"),
		new("cycle_t", "s"),
		new("cycle_n", ""),
		new("V12", "V"),
		new("V1R", "V"),
		new("V2R", "V"),
		new("i", "mA"),
		new("i12", "mA"),
		new("i1R", "mA"),
		new("i2R", "mA"),
		new("|i12|", "mA"),
		new("|i1R|", "mA"),
		new("|i2R|", "mA"),
		new("Vaux", "V"),
		new("P", "W"),
		new("Q1", "As"),
		new("Q2", "As"),
		new("QR", "As"),
		new("W12", "Ws"),
		new("|Qstep|", "As"),
		new("Qc", "As"),
		new("Wc", "Ws"),
		new("Qd", "As"),
		new("Wd", "As"),
		new("Qcd", "As"),
		new("|Qcd|", "As"),
		new("EffQ", ""),
		new("EffW", ""),
		new("|dV12/dt|", "V/s"),
		new("|dV1R/dt|", "V/s"),
		new("|dV2R/dt|", "V/s"),
		new("|Z12|", "Ohm"),
		new("|Z1|", "Ohm"),
		new("|Z2|", "Ohm"),
		new("|ZR|", "Ohm"),
		new("EIS_finished", ""),
		new("T_chamber", "degC"),
		new("T_cell", "degC"),
		new("Pressure", "mbar"),
		new("Force", "N"),
		new("Dilation", "um")
	];
}
