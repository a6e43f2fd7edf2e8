/*
 * Parses script log severity text with ToLogSeverity and writes it back with ToLogLevelString,
 * checking that case is ignored on input and the written form is upper case.
 */
using SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;
using SollaRix.Server.Domain.Measurements.Requests;

namespace SollaRix.Server.Tests.Domain;

public class LogSeverityTests
{
    [Theory]
    [InlineData("info", LogSeverity.Info, "INFO")]
    [InlineData("Error", LogSeverity.Error, "ERROR")]
    // Unknown text is lowered to Debug rather than rejected.
    [InlineData("TRACE", LogSeverity.Debug, "DEBUG")]
    public void Script_log_severities_parse_without_case_and_write_back(string text, LogSeverity expected, string written)
    {
        var severity = text.ToLogSeverity();

        Assert.Equal(expected, severity);
        Assert.Equal(written, severity.ToLogLevelString());
    }
}
