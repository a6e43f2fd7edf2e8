/*
 * Describes one named output of a script execution. Its identity and field list are fixed at
 * construction, while its import state and export-complete flag can change later. Record equality
 * compares every instance field, so those mutable values count too.
 */
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionOutput(
    Guid ScriptExecutionId,
    string Name,
    OutputField[] Fields) : BaseEntity
{
    private readonly Guid scriptExecutionId = ScriptExecutionId;
    private readonly string name = Name;
    /// <summary>
    /// Record equality compares arrays by reference, so two outputs whose fields match but sit in
    /// different arrays are not equal.
    /// </summary>
    private readonly OutputField[] fields = Fields;

    /// <summary>
    /// This is not a positional parameter, so it starts at the enum's default and changes only
    /// through the setter.
    /// </summary>
    private ScriptExecutionOutputImportState importState;
    private bool exportComplete;

    public new Guid ScriptExecutionId
    {
        get => this.scriptExecutionId;
        init => this.scriptExecutionId = value;
    }

    public new string Name
    {
        get => this.name;
        init => this.name = value;
    }

    public new OutputField[] Fields
    {
        get => this.fields;
        init => this.fields = value;
    }

    public ScriptExecutionOutputImportState ImportState
    {
        get => this.importState;
        set => this.importState = value;
    }

    public bool ExportComplete
    {
        get => this.exportComplete;
        set => this.exportComplete = value;
    }
}
