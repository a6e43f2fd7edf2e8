/*
 * Nine connection matrix choices; an unset value defaults to None, member zero.
 */
namespace SollaRix.Server.WebUi.Shared.ScriptExecutions.ConnectionMatrices;

public enum ConnectionMatrixViewModelOptions
{
	None,
	I12,
	I1R,
	I2R,
	V12_I12,
	V1R_I12,
	V2R_I12,
	V1R_I1R,
	V2R_I2R,
}
