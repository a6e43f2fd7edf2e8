/*
 * Gives Lua scripts two test helpers: raising a .NET exception with chosen text, and pausing.
 */
namespace SollaRix.Server.Utils.Server.Lua.Modules.Web;

public class LuaDebuggingModule
{
	/// <summary>
	/// Throws a .NET exception with the given text, that can be conveniently caught in Lua code.
	/// </summary>
	/// <exception cref="Exception">Intentionally.</exception>
	public void ThrowDotNetException(string text)
	{
		throw new Exception(text);
	}

	/// <summary>
	/// Delays.
	/// </summary>
	public void Delay(int ms)
	{
		// Wait blocks the calling thread for the whole delay.
		Task.Delay(ms).Wait();
	}
}
