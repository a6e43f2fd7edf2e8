/*
 * Hosts one Lua script that drives a temperature controller. The constructor runs the script text
 * once so that it defines globals, and GetTemperature and SetTemperature then call the script's
 * global functions of those names. Every entry point, including the print, error, dump and defer
 * callbacks the script calls back into, takes the same lock, so calls into the script run one at a
 * time. Functions that the script passes to defer run after the surrounding call ends, even when
 * it fails. The builtin and settings globals are set after construction, so the script can only
 * read them from inside its functions.
 */
using SollaRix.Server.Domain.Chambers.Contract;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Lua.Modules.Web;
using NLua;
using System.Text;

namespace SollaRix.Server.Domain.Chambers.Chambers.Runtime.Scripts;

public class TemperatureControllerLuaScriptRuntime : IDisposable
{
    private readonly Lua _script;
    /// <summary>
    /// 100 is only the initial capacity; EnqueueLog is what keeps the queue at no more than 100
    /// entries.
    /// </summary>
    public readonly Queue<string> Log = new(100);
    private readonly object _lock = new();

    /// <summary>
    /// Filled by the script through defer during a call, then run and emptied by FlushDeferred when
    /// that call ends.
    /// </summary>
    private readonly List<LuaFunction> _deferred = [];

    public TemperatureControllerLuaScriptRuntime(string luaScript)
    {
        _script = new Lua();
        // Lets the script import .NET namespaces and types.
        _script.LoadCLRPackage();

        _script.State.Encoding = Encoding.UTF8;
        _script["system"] = new { Tcp = new LuaTcpModule(), web = new LuaWebModule(), debug = new LuaDebuggingModule() };
        // Registering under the names print and error replaces Lua's own functions of those names,
        // so script output goes to Log.
        _script.RegisterFunction("print", this, GetType().GetMethod(nameof(Print)));
        _script.RegisterFunction("error", this, GetType().GetMethod(nameof(Error)));
        _script.RegisterFunction("dump", this, GetType().GetMethod(nameof(Dump)));
        _script.RegisterFunction("defer", this, GetType().GetMethod(nameof(Defer)));

        // Top-level code runs here, before builtin and settings exist, and a load or runtime error
        // throws out of the constructor.
        _script.DoString(luaScript, "script");
    }

    public void Print(object obj)
    {
        lock (_lock)
            EnqueueLog(obj.ToString() ?? "");
    }

    /// <summary>
    /// Logs and then throws, so the Lua call that invoked error is aborted and the GetTemperature
    /// or SetTemperature around it fails.
    /// </summary>
    public void Error(string message)
    {
        lock (_lock)
            EnqueueLog("Lua error: " + message);

        throw new TemperatureControllerException("Lua error: " + message);
    }

    public void Dump(object obj, string? variableName = null)
    {
        lock (_lock)
            EnqueueLog(obj.Dump(variableName));
    }

    public void Defer(LuaFunction action)
    {
        lock (_lock)
            _deferred.Add(action);
    }

    private void FlushDeferred()
    {
        // Each deferred function is guarded on its own, so one failure is logged and the rest
        // still run.
        foreach (var fn in _deferred)
        {
            try
            {
                fn.Call();
            }
            catch (Exception ex)
            {
                EnqueueLog("defer error: " + ex.Message);
            }
        }
        _deferred.Clear();
    }

    #region Public Methods

    /// <summary>
    /// The lock is held across the Lua call, so callbacks made by the script on the same thread can
    /// re-enter it.
    /// </summary>
    public double GetTemperature()
    {
        lock (_lock)
        {
            try
            {
                var setTemperatureFunction = _script["GetTemperature"] as LuaFunction;

                if (setTemperatureFunction is null)
                    throw new TemperatureControllerException("GetTemperature function not found");

                var result = setTemperatureFunction.Call();

                if (result.Length != 1)
                    throw new TemperatureControllerException("GetTemperature function should return the temperature value");

                switch (result[0])
                {
                    case double d: return d;
                    // Lua integers arrive as long: a script returning 25 gives 25L, which is
                    // returned as 25.0, while 25.5 arrives as a double.
                    case long l: return l;
                    default: throw new TemperatureControllerException("GetTemperature did not return a value");
                }
            }
            catch (TemperatureControllerException)
            {
                // Errors raised by the checks above pass through unwrapped, and any other failure
                // is wrapped with the call name.
                throw;
            }
            catch (Exception ex)
            {
                throw new TemperatureControllerException("Failed to call GetTemperature", ex);
            }
            finally { FlushDeferred(); }
        }
    }

    public bool SetTemperature(double temperature, double? maximumSlope)
    {
        lock (_lock)
        {
            try
            {
                var setTemperatureFunction = _script["SetTemperature"] as LuaFunction;

                if (setTemperatureFunction is null)
                    throw new TemperatureControllerException("SetTemperature function not found");

                // A null maximumSlope reaches the script as nil.
                var result = setTemperatureFunction.Call(temperature, maximumSlope);

                if (result.Length != 1)
                    throw new TemperatureControllerException("SetTemperature function should return 1 value");

                switch (result[0])
                {
                    case bool b: return b;
                    default: throw new TemperatureControllerException("SetTemperature function should return a double");
                }
            }
            catch (Exception ex)
            {
                // Unlike in GetTemperature, every exception is wrapped here, including those from
                // the checks above, so the specific message ends up as the inner exception.
                throw new TemperatureControllerException("Failed to call SetTemperature", ex);
            }
            finally { FlushDeferred(); }
        }
    }

    #endregion

    /// <summary>
    /// Taking the lock makes disposal wait until a running script call has finished.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
            _script.Dispose();
    }

    /// <summary>
    /// Replaces the builtin global on each call, so the script uses the most recently set control.
    /// </summary>
    public void SetBuiltInTemperatureController(IBuiltInTemperatureControllerControl runtimeTemperatureController)
    {
        lock (_lock)
            _script["builtin"] = new { TemperatureController = runtimeTemperatureController };
    }

    public void SetNetworkSettings(LuaNetworkTemperatureControllerConnectionSettings settings)
    {
        lock (_lock)
            _script["settings"] = new { Connection = settings };
    }

    private void EnqueueLog(string message)
    {
        // Callers hold _lock. Once 100 entries are held, the oldest is dropped first, so the 101st
        // message pushes out the first.
        if (Log.Count >= 100)
            Log.Dequeue();

        Log.Enqueue(message);
    }
}
