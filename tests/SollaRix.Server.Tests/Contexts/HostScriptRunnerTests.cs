/*
 * Runs real shell commands through HostScriptRunner, so these tests need a Linux host with a
 * shell. The first test checks that a non-zero exit code makes Success false and that stdout and
 * stderr are captured separately. The second writes through a log file: by default output is
 * appended, and passing false as the fourth argument truncates the file first.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

namespace SollaRix.Server.Tests.Contexts;

/// <summary>The runner behind factory reset, server restart and server update (Linux host).</summary>
public class HostScriptRunnerTests
{
    private readonly HostScriptRunner _runner = new(NullLogger<HostScriptRunner>.Instance);

    [Fact]
    public async Task A_command_reports_its_exit_code_and_both_outputs()
    {
        var result = await _runner.RunCommandOnTargetSystemAsync("echo out; echo err >&2; exit 3");

        Assert.Equal(3, result.ExitCode);
        Assert.False(result.Success);
        Assert.Equal("out\n", result.Output);
        Assert.Equal("err\n", result.Error);
    }

    [Fact]
    public async Task A_root_command_appends_to_its_log_or_starts_it_anew()
    {
        // A unique file per run keeps parallel or earlier runs from adding lines to the file being
        // checked. The finally block deletes it even when an assert fails.
        var log = Path.Combine(Path.GetTempPath(), $"runner-{Guid.NewGuid():N}.log");
        try
        {
            await _runner.RunCommandOnTargetSystemAsync("echo first", log, "password", false);
            await _runner.RunCommandOnTargetSystemAsync("echo second", log, "password");
            Assert.Equal("first\nsecond\n", await File.ReadAllTextAsync(log));

            // This call rewrites the file, so only "anew" remains of the three runs.
            Assert.True((await _runner.RunCommandOnTargetSystemAsync("echo anew", log, "password", false)).Success);
            Assert.Equal("anew\n", await File.ReadAllTextAsync(log));
        }
        finally
        {
            File.Delete(log);
        }
    }
}
