/*
 * Describes one script execution as a chart source, carrying its experiment and script references
 * plus the source files.
 */
using SollaRix.Server.Domain.Common.Contract.References.Dtos;

namespace SollaRix.Server.Domain.Measurements.Contract;

public record ChartSourceDto
{
    public required Guid ScriptExecutionId { get; set; }

    public required ScriptExecutionExperimentReferenceDto Experiment { get; set; }

    public required ScriptExecutionScriptReferenceDto Script { get; set; }

    /// <summary>
    /// Being required, every object initializer must assign Files, so the empty default is
    /// replaced.
    /// </summary>
    public required ChartSourceFileDto[] Files { get; set; } = [];
}
