/*
 * Validates the test cells chosen for a new cell group. The list must be non-empty, each cell must
 * carry a non-null, non-empty capability set, and all cells' capabilities must match. The
 * class-level Stop cascade ends validation at the first failing rule, so later rules never see a
 * null or empty list or null capabilities.
 */
using System.Linq;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class CheckCapabilitiesCreateCellGroup<T> : ValidatorBase<T> where T : ITestCellsPropertiesList
{
    public CheckCapabilitiesCreateCellGroup()
    {
        ClassLevelCascadeMode = CascadeMode.Stop;

        // NotEmpty rejects both a null list and an empty one.
        RuleFor(item => item.TestCellsPropertiesList)
            .NotEmpty()
            .WithName("NumberOfCells")
            .WithErrorCode("CheckCapabilitiesCreateCellGroup-0")
            .WithMessage("At least one test cell must be selected.");

        RuleFor(item => item.TestCellsPropertiesList.All(testCellPropertyEntity =>
                testCellPropertyEntity.Capabilities != null))
            .Equal(true)
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesCreateCellGroup-1");

        RuleFor(item => item.TestCellsPropertiesList.All(testCellPropertyEntity => testCellPropertyEntity.Capabilities.Any()))
            .Equal(true)
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesCreateCellGroup-2")
            .WithMessage("Capabilities are missing for at least one test cell.");

        RuleFor(item => item.TestCellsPropertiesList)
            .Must(testCellPropertyList =>
            {
                var equal = true;
                // Checks neighbouring pairs only, e.g. three cells give pairs 0–1 and 1–2; a
                // single cell, the smallest list the first rule allows, skips the loop and passes.
                for (var i = 0; i + 1 < testCellPropertyList.Count; ++i)
                {
                    equal &= testCellPropertyList[i].Capabilities
                        .TestCellCapabilitiesEqual(testCellPropertyList[i + 1].Capabilities);
                }

                return equal;
            })
            .WithName(nameof(ITestCellsPropertiesList.TestCellsPropertiesList))
            .WithErrorCode("CheckCapabilitiesCreateCellGroup-3")
            .WithMessage("Capabilities of test cells do not match.");
    }
}
