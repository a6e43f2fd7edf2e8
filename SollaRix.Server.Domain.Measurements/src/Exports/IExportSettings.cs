/*
 * Export settings: a path and several pattern strings, all settable.
 */
namespace SollaRix.Server.Domain.Measurements.Exports;

public interface IExportSettings
{
    string Path { get; set; }

    string Pattern { get; set; }

    string PatternOnlyExperiment { get; set; }

    string PatternScreenshot { get; set; }

    string PatternScreenshotPrefix { get; set; }
}
