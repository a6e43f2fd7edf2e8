/*
 * Exposes a register read to Lua that always returns zero.
 */
namespace SollaRix.Server.Utils.Server.Lua.Modules.Web;

public class LuaModbusModule
{
	public double ReadHoldingRegisters() => 0;
}
