using SollaRix.Server.Utils.Common.Extensions;
using NLua;
using NLua.Exceptions;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Checkers;

public class LuaScriptChecker
{

    public void Print(object a)
    {

        return;
    }
    
    public LuaScriptCheckerError? CheckSyntax(string luaScript)
    {
        try
        {
            using var lua = new Lua(true);
            // Only compiles; the script is never executed here.
            lua.LoadString(luaScript, "script");

            return null;
        }
        catch (LuaScriptException exc)
        {
            return GetLuaError(exc, luaScript);
        }
    }

    public LuaScriptCheckerError? CheckRunTime(string luaScript)
    {
        // The template is read from the program folder on every call and is expected to run the
        // user script it finds in the global "script".
        var scriptTemplate = File.ReadAllText(Path.Join(AppContext.BaseDirectory, "ec.lua"));

        try
        {
            using var lua = new Lua(true);
            lua["script"] = luaScript;
            // To cover print function
            lua.RegisterFunction("print", this, GetType().GetMethod("Print"));
            // Stubbed so a script cannot force collections or query memory while being checked.
            lua.DoString("collectgarbage = function() return 1 end", "chunk");
            // A script still running after this many instructions (an endless main loop, or one
            // waiting for device events the stand-ins never raise) fails the check at the line it
            // was running instead of hanging the caller.
            lua.DoString("debug.sethook(function() error('did not end within 100000000 instructions', 2) end, '', 100000000)", "chunk");
            // Scripts only get the device functions and plain Lua, no host, file or CLR access
            lua.DoString(
                "luanet = nil; import = nil; io = nil; debug = nil; dofile = nil; loadfile = nil; " +
                "require = nil; package = nil; " +
                "os = { time = os.time, clock = os.clock, date = os.date, difftime = os.difftime }",
                "chunk");
            lua.DoString(scriptTemplate, "chunk");

            return null;
        }
        catch (Exception exc)
        {
            return GetLuaError(exc, luaScript);
        }
    }

    private LuaScriptCheckerError GetLuaError(Exception e, string luaScript)
    {
        // Lua error messages carry "chunkname:line:", and the first such number is taken as the
        // line; -1 when none is present.
        var lineNumberOrDefault = e.Message!
            .FindWithRegEx(@".*?:(\d+):", 1)
            .ToIntWithDefault(-1);
        // Lines are 1-based, so skipping line minus 3 starts two lines before the error and taking
        // 5 ends two after. With no line found (-1) the skip clamps to 0 and the first five lines
        // are shown.
        var snippet = luaScript.Split('\n')
            .Skip(Math.Max(lineNumberOrDefault - 3, 0))
            .Take(5)
            .JoinBy("\n");
            
        return new LuaScriptCheckerError(lineNumberOrDefault, e.Message!, snippet);
    }
}
