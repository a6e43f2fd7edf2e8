/*
 * Holds one numbered build of a test cell as an entity record, along with its state, event history
 * and composition. Copying, equality, hashing and text output each chain to BaseEntity first and
 * then handle the five build members.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

public record CellBuild : BaseEntity
{
    public required Guid TestCellId { get; set; }
    public required int BuildNumber { get; set; }
    public CellBuildStateEnum State { get; set; }
    public IList<CellBuildHistory> History { get; init; }
    public TestCellComposition Composition { get; init; }


    /// <summary>
    /// Copies references, so a with-expression copy shares the original's History list, and entries
    /// added through one show in both.
    /// </summary>
    [SetsRequiredMembers]
    protected CellBuild(CellBuild original) : base(original)
    {
        TestCellId = original.TestCellId;
        BuildNumber = original.BuildNumber;
        State = original.State;
        History = original.History;
        Composition = original.Composition;
    }

    /// <summary>
    /// Starts with an empty history and a new composition so neither member is null on a freshly
    /// built instance.
    /// </summary>
    public CellBuild()
    {
        History = new List<CellBuildHistory>();
        Composition = new TestCellComposition();
    }

    /// <summary>
    /// When History is a List&lt;T&gt;, it compares by reference, so two builds whose separate
    /// lists hold identical entries are unequal.
    /// </summary>
    public virtual bool Equals(CellBuild? other)
    {
        return base.Equals(other) && EqualityComparer<Guid>.Default.Equals(TestCellId, other.TestCellId) &&
               EqualityComparer<int>.Default.Equals(BuildNumber, other.BuildNumber) && State == other.State &&
               EqualityComparer<IList<CellBuildHistory>>.Default.Equals(History, other.History) &&
               EqualityComparer<TestCellComposition>.Default.Equals(Composition, other.Composition);
    }


    /// <summary>
    /// Folds each member that Equals compares into the base hash, multiplying by the same constant
    /// at each step.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = base.GetHashCode();
        hash = hash * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(TestCellId);
        hash = hash * -1521134295 + EqualityComparer<int>.Default.GetHashCode(BuildNumber);
        hash = hash * -1521134295 + EqualityComparer<CellBuildStateEnum>.Default.GetHashCode(State);
        hash = hash * -1521134295 + EqualityComparer<IList<CellBuildHistory>>.Default.GetHashCode(History);
        hash = hash * -1521134295 + EqualityComparer<TestCellComposition>.Default.GetHashCode(Composition);
        return hash;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("CellBuild");
        sb.Append(" { ");
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    /// <summary>
    /// Writes base members first and adds a comma only if the base printed any. A List&lt;T&gt;
    /// History prints as its type name, not its entries.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        if (base.PrintMembers(builder)) builder.Append(", ");

        builder.Append($"{nameof(TestCellId)} = ");
        builder.Append($"{TestCellId.ToString()}");
        builder.Append($", {nameof(BuildNumber)} = ");
        builder.Append($"{BuildNumber.ToString()}");
        builder.Append($", {nameof(State)} = ");
        builder.Append($"{State.ToString()}");
        builder.Append($", {nameof(History)} = ");
        builder.Append($"{History}");
        builder.Append($", {nameof(Composition)} = ");
        builder.Append($"{Composition}");
        return true;
    }
}
