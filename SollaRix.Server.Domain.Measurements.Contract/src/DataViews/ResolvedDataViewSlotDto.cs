using System;
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

/// <summary>
/// A DataViewSlot represents a logical representation of the outputs of a script.
/// 
/// Each script execution can generate multiple outputs.
/// Each output will typically be represented by a SourceFile.
/// 
/// Each SourceFile is produced by a specific ScriptExecution.
/// 
/// DataViewSlot group together SourceFiles from multiple script executions
/// so that it can be used as a logical input for DataViews.
/// </summary>
public record ResolvedDataViewSlotDto
{
    // The ScriptExecution ID in this case is fixed, becase each data view SLOT lives
    // only in the context of a single script execution.
    // This means that the script execution ID does not change.
    public required ScriptExecutionDto ScriptExecution { get; set; }

    // The slot ID is also fixed, because they are identified by their indexing position in the
    // array of data view slots.
    // This means that, for data view slots, the ID does not change either
    // since it's strongly related to the index of the slot in the array of data view slots.
    public Guid SlotId { get; init; }

    public required string Name { get; set; }

    /// <summary>
    /// Unlike DataViewSlotDto, this carries the full script execution and the slot's source files
    /// as chart inputs.
    /// </summary>
    public required ChartSourceFileDto[] Outputs { get; set; }

    /// <summary>
    /// The stored style and ResolvedStyle travel together, so readers see both.
    /// </summary>
    public required ChartSeriesStyleDto Style { get; set; }

    public required ResolvedChartSeriesStyleDto ResolvedStyle { get; set; }

    /// <summary>
    /// This is required, so every resolved slot must set the count explicitly.
    /// </summary>
    public required int ResolvedSameColorCountForLineStroke { get; set; }
}
