/*
 * Builds relative export paths for a script execution by filling bracketed placeholders in
 * configured patterns with file-name-sanitized values taken from its experiment, test cell, script
 * and channel. All three path methods pick a pattern and then pass it to ReplacePlaceholder, so
 * they share one set of tokens.
 */
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.Domain.Measurements;

public static class ScriptExecutionExtensions
{
    public static string GenerateRelativePathToScreenshotsDirectory(
        this ScriptExecution executable,
        IExportSettings settings)
    {
        var pattern = settings.PatternScreenshot;
        // A blank or whitespace-only screenshot pattern falls back to the main pattern, so
        // screenshots then resolve to the same path as GenerateRelativePathToOutputDirectory.
        if (string.IsNullOrWhiteSpace(pattern))
        {
            pattern = settings.Pattern;
        }

        return executable.ReplacePlaceholder(pattern);
    }

    public static string GenerateRelativePathToScreenshotPrefix(
        this ScriptExecution executable,
        IExportSettings settings)
    {
        var pattern = settings.PatternScreenshotPrefix;
        if (string.IsNullOrWhiteSpace(pattern))
        {
            // A whitespace-only prefix is turned into an empty string, so the replacement yields
            // an empty prefix instead of keeping the stray whitespace.
            pattern = string.Empty;
        }

        return executable.ReplacePlaceholder(pattern);
    }

    public static string GenerateRelativePathToOutputDirectory(
        this ScriptExecution executable,
        IExportSettings settings)
    {
        return executable.ReplacePlaceholder(settings.Pattern);
    }

    public static string ReplacePlaceholder(
        this ScriptExecution executable,
        string pattern)
    {
        // Tokens are matched exactly as written, and any token not listed stays in the result
        // unchanged. Position is formatted to at least two digits before sanitizing: 3 becomes
        // "03", 12 stays "12" and 123 stays "123". The controller name also goes through
        // ToProperTesterSerialNumber before it is sanitized.
        return pattern
            .Replace("[ExperimentName]", executable.Experiment.ExperimentName.SanitizeFileName())
            .Replace("[CellGroupName]", executable.Experiment.ExperimentCellGroupName.SanitizeFileName())
            .Replace("[CellTag]", executable.TestCell.CellTag.SanitizeFileName())
            .Replace("[ScriptPosition]", executable.Position.ToString("00").SanitizeFileName())
            .Replace("[ScriptName]", executable.Script.ScriptName.SanitizeFileName())
            .Replace("[ChannelName]", executable.Channel.ChannelName.SanitizeFileName())
            .Replace("[ChannelBoardId]", executable.Channel.ChannelBoardId.SanitizeFileName())
            .Replace("[ChannelBoardSerialNumber]", executable.Channel.ChannelBoardSerialNumber.SanitizeFileName())
            .Replace("[ControllerName]", executable.Channel.ControllerName.ToProperTesterSerialNumber().SanitizeFileName());
    }
}
