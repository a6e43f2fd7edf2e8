/*
 * Pairs an experiment id and name with a cell group id and name as an immutable positional record
 * that compares by value over all four members.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record CellGroupReference(
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName)
{
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Guards against a stack overflow from deep nesting by throwing
        // InsufficientExecutionStackException before any text is written.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append($"{nameof(ExperimentId)} = ");
        builder.Append($"{ExperimentId.ToString()}");
        builder.Append($", {nameof(ExperimentName)} = ");
        builder.Append($"{ExperimentName}");
        builder.Append($", {nameof(CellGroupId)} = ");
        builder.Append($"{CellGroupId.ToString()}");
        builder.Append($", {nameof(CellGroupName)} = ");
        builder.Append($"{CellGroupName}");
        return true;
    }

    /// <summary>
    /// Produces "CellGroupReference { ExperimentId = ..., ExperimentName = ..., CellGroupId = ...,
    /// CellGroupName = ... }", where a null name prints as nothing.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("CellGroupReference");
        sb.Append(" { ");
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }
}
