/*
 * Records one timestamped event in a build's history as an immutable positional record whose text
 * form is "CellBuildHistory { Time = ..., Event = ... }".
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record CellBuildHistory(DateTimeOffset Time, string Event)
{
    protected virtual bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when
        // printing is nested too deeply.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append($"{nameof(Time)} = ");
        builder.Append($"{Time.ToString()}");
        builder.Append($", {nameof(Event)} = ");
        builder.Append($"{Event}");
        return true;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("CellBuildHistory");
        sb.Append(" { ");
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }
}
