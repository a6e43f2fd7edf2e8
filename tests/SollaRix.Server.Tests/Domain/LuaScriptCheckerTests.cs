/*
 * Checks both modes of LuaScriptChecker. CheckSyntax compiles a script without running it and
 * returns null when it compiles. Otherwise it returns an error holding a line number, a code block
 * and a message. CheckRunTime runs the script and must come back with an error, rather than block,
 * when the script loops forever.
 */
using SollaRix.Server.Domain.Scripts.LuaScripts.Checkers;

namespace SollaRix.Server.Tests.Domain;

public class LuaScriptCheckerTests
{
    [Fact]
    public void A_valid_script_passes_the_syntax_check_without_running()
    {
        // The script would fail when run (undefined function); the syntax check only compiles it.
        var error = new LuaScriptChecker().CheckSyntax("local u = 3.7\nif u > 3 then\n  undefined_call(u)\nend\n");

        Assert.Null(error);
    }

    [Fact]
    public void A_syntax_error_is_reported_with_its_line_and_the_lines_around_it()
    {
        var script = string.Join('\n', "-- 1", "-- 2", "-- 3", "-- 4", "if x then", "-- 6", "-- 7", "-- 8");

        var error = new LuaScriptChecker().CheckSyntax(script);

        Assert.NotNull(error);
        // The missing "end" is reported at the end of the chunk, line 8.
        Assert.Equal(8, error!.LineNumber);
        Assert.Equal(string.Join('\n', "-- 6", "-- 7", "-- 8"), error.CodeBlock);
        Assert.Contains("end", error.Message);
    }

    [Fact]
    public void A_script_waiting_for_a_device_event_fails_the_runtime_check_instead_of_hanging()
    {
        var script = "local started = ec.GetInputVariable('start')\nwhile not started do\n  started = ec.GetInputVariable('start')\nend";

        // The check runs on a pool thread so that the 60-second Wait can fail the test if the call
        // never returns, instead of the call hanging the test run.
        var check = Task.Run(() => new LuaScriptChecker().CheckRunTime(script));

        Assert.True(check.Wait(TimeSpan.FromSeconds(60)));
        Assert.Contains("did not end", check.Result?.Message);
    }
}
