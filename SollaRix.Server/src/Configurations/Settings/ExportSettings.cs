/*
 * Carries the ExportSettings section name, and one object serves as both the measurement and the
 * system export settings. Both interfaces share the name IExportSettings, so each is written with
 * its namespace. Every string defaults to empty when unset.
 */
using SollaRix.Server.Domain.Measurements.Exports;
using SollaRix.Server.Domain.Systems.Exports;
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Configurations.Settings;

[ConfigurationSection("ExportSettings")]
public class ExportSettings : Domain.Measurements.Exports.IExportSettings, Domain.Systems.Exports.IExportSettings
{
    public string Path { get; set; } = string.Empty;
    public string Pattern { get; set; } = string.Empty;
    public string PatternOnlyExperiment { get; set; } = string.Empty;
    public string PatternScreenshot { get; set; } = string.Empty;
    public string PatternScreenshotPrefix { get; set; } = string.Empty;
}
