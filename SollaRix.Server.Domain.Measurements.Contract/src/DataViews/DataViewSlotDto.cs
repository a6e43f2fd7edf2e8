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
public record DataViewSlotDto
{
    // The ScriptExecution ID in this case is fixed, becase each data view SLOT lives
    // only in the context of a single script execution.
    // This means that the script execution ID does not change.
    public required ScriptExecutionReferenceDto ScriptExecution { get; set; }

    // The slot ID is also fixed, because they are identified by their indexing position in the
    // array of data view slots.
    // This means that, for data view slots, the ID does not change either
    // since it's strongly related to the index of the slot in the array of data view slots.
    public Guid SlotId { get; init; }

    /// <summary>
    /// Name can be changed after creation, while SlotId is init-only and keeps its first value.
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// ResolvedDataViewSlotDto keeps this same Style field next to a separate ResolvedStyle.
    /// </summary>
    public required ChartSeriesStyleDto Style { get; set; }
}
