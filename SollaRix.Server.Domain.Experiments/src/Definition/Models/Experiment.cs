/*
 * Plain data records for experiments: an experiment with its state, number, timestamps and cell
 * groups, a counter entity holding an index, and value records that point to a script execution, a
 * script and a test cell.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Experiments.Definition.Models;

public record Experiment : BaseEntity {
    public ExperimentState State { get; set; }
    public long ExperimentNumber { get; set; }
    /// <summary>
    /// Name and Description are required init-only, so every construction must set them and they
    /// cannot change afterwards.
    /// </summary>
    public required string Name { get; init; }
    public required string Description { get; init; }
    public DateTimeOffset CreatedOn { get; init; }
    public DateTimeOffset? ClosedOn { get; set; }
    public DateTimeOffset? LastScriptExecutionFinishedOn { get; set; }
    public List<CellGroup> Groups { get; set; }
}

public record ExperimentCounter : BaseEntity {
    public long Index { get; set; }
}

/// <summary>
/// Positional record, so equality compares the execution id and the nested script reference by
/// value.
/// </summary>
public record ExperimentScriptExecution(Guid ScriptExecutionId,
                                        ScriptReference Script);

public record ScriptReference(Guid ScriptId, string ScriptName, ScriptType ScriptType);

public record TestCellReference {
    public Guid TestCellId { get; set; }
    public int TestCellBuild { get; set; }
    public required string TestCellTag { get; set; }
    public TestCellPatCellType PatCellType { get; set; }
    public PatButton? PatButton { get; set; }
    public bool FreedEarly { get; set; }
}
