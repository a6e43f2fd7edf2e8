/*
 * Defines a collector's public state, a required progress patch paired with execution info, and a
 * state record holding only a data rate.
 */
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

public record struct DataCollectorPublicState
{
    public required ScriptExecutionProgressPatchDto Patch { get; set; }
    public required ScriptExecutionInfo Info { get; set; }
}

public record DataCollectorState(double DataRate)
{
}
