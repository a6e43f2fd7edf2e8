/*
 * Validates a command's CellTag. The tag must not already belong to any test cell in the read
 * model, must not be empty, and must be at most 500 characters long. The uniqueness check reads
 * the stored test cells through the injected reader each time the command is validated.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;
using System.Linq;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators.Components
{
    public class CreateTestCellInExperimentCellTag<T> : ValidatorBase<T>
        where T : ICreateTestCellInExperimentCellTag
    {
        public CreateTestCellInExperimentCellTag(IReadModelReader<TestCell> testCellReader)
        {
            // Passes only when no stored cell carries this tag. A failure is reported under the
            // name Hash with the code AlreadyExists.
            RuleFor(item => item)
                .Must(item => testCellReader.Get().SingleOrDefault(cell => cell.CellTag == item.CellTag) is null)
                .WithName("Hash")
                .WithErrorCode("AlreadyExists")
                .BuildWithError();
            RuleFor(item => item.CellTag).NotEmpty().BuildWithError();
            // The bounds are inclusive, so a 500-character tag passes and a 501-character tag
            // fails.
            RuleFor(item => item.CellTag).Length(1, 500).BuildWithError();
        }
    }
}
