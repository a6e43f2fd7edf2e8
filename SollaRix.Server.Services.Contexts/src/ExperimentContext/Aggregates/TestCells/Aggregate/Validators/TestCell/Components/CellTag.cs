/*
 * Bundles the rules for a test cell tag on any command that implements ICellTag, for inclusion in
 * command validators. One rule checks uniqueness against the test cell read model, and three check
 * the form of the tag string. Each rule is declared independently, so one bad tag can produce
 * several errors at once.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;
using TestCellModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class CellTag<T> : ValidatorBase<T> where T : ICellTag
    {
        public CellTag(IReadModelReader<TestCellModel> testCellReader)
        {
            // Validates the whole command so it can query every stored cell: it passes only when
            // no stored cell has an equal tag. The == comparison is ordinal and case-sensitive, so
            // "A1" and "a1" count as different. If two stored cells already share the tag,
            // SingleOrDefault throws instead of reporting a failure.
            this.RuleFor(item => item)
                .Must(item => testCellReader.Get()
                        .SingleOrDefault(cell => cell.CellTag == item.CellTag) == null)
                .WithName("Hash")
                .WithErrorCode("AlreadyExists")
                .WithMessage("AlreadyExists")
                .BuildWithError();
            this.RuleFor(item => item.CellTag)
                .NotEmpty()
                .BuildWithError();
            // The tag becomes part of an export path, so it must also be a valid file name.
            this.RuleFor(item => item.CellTag)
                .IsFileNameConform()
                .WithMessage("Hash must be filename conform, since it is part of the export path.")
                .BuildWithError();
            // A 51-character tag fails here, even though every other rule would pass it.
            this.RuleFor(item => item.CellTag)
                .Length(1, 50)
                .BuildWithError();
        }
    }
}
