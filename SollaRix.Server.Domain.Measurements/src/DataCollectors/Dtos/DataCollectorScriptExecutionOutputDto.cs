/*
 * Read-only value record describing one script execution export by its file name, last line number
 * and output fields.
 */
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;

public readonly record struct DataCollectorScriptExecutionOutputDto
{
    /// <summary>
    /// Even with this explicit constructor, callers using new must still set all three required
    /// members in an initializer.
    /// </summary>
    public DataCollectorScriptExecutionOutputDto()
    {
    }

    public required string FileName { get; init; }

    public required long LastLineNumber { get; init; }

    public required OutputField[] FieldTypes { get; init; }
}
