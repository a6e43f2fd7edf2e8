/*
 * Holds one stored line of a script execution's output, keyed by execution, file name and line
 * number. Each Description attribute carries a snake_case name for code that reads it.
 */
using System.ComponentModel;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionOutputLine : IRecord
{
    [Description("script_execution_id")]
    public required Guid ScriptExecutionId { get; set; }

    [Description("file_name")]
    public required string FileName { get; set; }

    [Description("line_number")]
    public required long LineNumber { get; set; }

    /// <summary>
    /// Record equality compares this dictionary by reference, not by its entries.
    /// </summary>
    [Description("values")]
    public required Dictionary<string, string> Values { get; set; }

    [Description("stored_at_utc")]
    public required DateTimeOffset StoredAt { get; set; }
}
