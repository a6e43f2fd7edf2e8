/*
 * Validates the reusable test cells list on a command. The list must be non-null and free of
 * duplicate ids. Every entry must share one hash and must exist in the read model under that id
 * and hash. The existence checks call reusableTestCellReader.Get() for each entry. An empty list
 * passes every rule.
 */
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

/// <summary>
/// The validator checks list of reusable test cells.
/// </summary>
public class ReusableTestCellsList<T>
    : ValidatorBase<T> where T : IReusableTestCells
{
    public ReusableTestCellsList(IReadModelReader<ReusableTestCell> reusableTestCellReader)
    {
        RuleFor(cells => cells.ReusableTestCells).NotNull()
            .WithName("ReusableTestCells").WithErrorCode("ReusableTestCells-0");

        // With &, the fold visits every entry and does not stop at the first miss. SingleOrDefault
        // throws if the reader returns two cells with the same ResponseId.
        RuleFor(cells => cells.ReusableTestCells)
            .Must(item =>
                (item != null && item
                    .Aggregate(true, (current, x) =>
                        current & reusableTestCellReader.Get().SingleOrDefault(y => y.ResponseId == x.Id) != null)))
            .WithName("ReusableTestCells").WithErrorCode("ReusableTestCells-1")
            .WithMessage("At least one test cell does not exist");

        // For ids A, B, A the group A has count 2, so the rule fails; null also fails here, in
        // addition to the NotNull rule.
        RuleFor(cells => cells.ReusableTestCells)
            .Must(item => item != null && item
                .GroupBy(x => x.Id)
                .All(y => y.Count() == 1))
            .WithName("ReusableTestCells").WithErrorCode("ReusableTestCells-2")
            .WithMessage("List contains duplicate test cells.");

        RuleFor(cells => cells.ReusableTestCells)
            .Must(item =>
            {
                if (item == null)
                    return false;
                // Every entry is compared with the first one's hash, so for hashes H1, H1, H2 the
                // third entry fails the rule.
                var first = item.FirstOrDefault();
                return first == null || item.All(x => x.Hash == first.Hash);
            })
            .WithName("ReusableTestCells").WithErrorCode("ReusableTestCells-3")
            .WithMessage("All reusable test cells must have the same hash");

        // This adds a hash match to the existence check: an entry whose id exists but whose hash
        // differs from the stored one passes rule 1 and fails only here.
        RuleFor(cells => cells.ReusableTestCells)
            .Must(item => item != null &&
                          item.Aggregate(true, (current, x) =>
                              current & reusableTestCellReader.Get()
                                  .SingleOrDefault(y => y.ResponseId == x.Id && y.Hash == x.Hash) != null))
            .WithName("ReusableTestCells").WithErrorCode("ReusableTestCells-4")
            .WithMessage("At least one test cell hash does not match");
    }
}
