/*
 * Validates a command that changes a cell group's size by checking the supplied test cells'
 * capabilities: they must be present, match each other, and match those stored for the target
 * group. Rules run in declaration order, and the class-level Stop cascade ends validation at the
 * first failure. Each later rule can therefore assume the list is non-null, every entry has
 * capabilities, and all entries agree. Only the last rule reads the cell group from the injected
 * read model.
 */
using System.Linq;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class
    CheckCapabilitiesChangeNumberOfCells<T> : ValidatorBase<T> where T : ITestCellsPropertiesList, ICellGroupId,
    INumberOfCellsToRemove
{
    public CheckCapabilitiesChangeNumberOfCells(IReadModelReader<CellGroup> cellGroupReader)
    {
        // A failed rule skips every later rule, which keeps a null list away from the All call and
        // the index loop below.
        ClassLevelCascadeMode = CascadeMode.Stop;

        RuleFor(item => item.TestCellsPropertiesList)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.TestCellsPropertiesList.All(testCellPropertyEntity =>
                testCellPropertyEntity.Capabilities != null))
            .Equal(true)
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesChangeNumberOfCells-1");

        RuleFor(item => item.TestCellsPropertiesList)
            .Must(testCellPropertyList =>
            {
                var equal = true;
                // Compares each neighbouring pair, e.g. three cells give pairs 0–1 and 1–2; an
                // empty or single-entry list skips the loop and passes.
                for (var i = 0; i + 1 < testCellPropertyList.Count; ++i)
                {
                    equal &= testCellPropertyList[i].Capabilities
                        .TestCellCapabilitiesEqual(testCellPropertyList[i + 1].Capabilities);
                }

                return equal;
            })
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesChangeNumberOfCells-2")
            .WithMessage("Capabilities of test cells do not match.");

        RuleFor(item => item)
            .Must(command =>
            {
                // SingleOrDefault throws if the group id matches more than one cell group; a missing
                // group fails the rule.
                var cellGroup = cellGroupReader.Get().SingleOrDefault(item => item.ResponseId == command.CellGroupId);
                if (cellGroup is null)
                {
                    return false;
                }

                // A group that holds no cells yet, or a command that removes all of its cells, is
                // accepted whatever capabilities are supplied.
                if (cellGroup.NumberOfCells == 0)
                {
                    return true;
                }

                if (command.NumberOfCellsToRemove == cellGroup.NumberOfCells)
                {
                    return true;
                }

                var testCellPropertyEntity = command.TestCellsPropertiesList.FirstOrDefault();
                if (testCellPropertyEntity is null)
                {
                    return true;
                }

                // Only the first cell is compared with the group, because the previous rule
                // already required all cells to match; a cell with an empty capability set passes.
                return !testCellPropertyEntity.Capabilities.Any() ||
                       testCellPropertyEntity.Capabilities
                           .TestCellCapabilitiesEqual(cellGroup.TestCellCapabilities);
            })
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesChangeNumberOfCells-3")
            .WithMessage("Capabilities of test cell(s) do not match test cell capabilities of cell group.");
    }
}
