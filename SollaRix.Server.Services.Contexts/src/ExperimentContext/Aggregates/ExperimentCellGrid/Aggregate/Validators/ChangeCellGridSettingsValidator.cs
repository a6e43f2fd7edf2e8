/*
 * Rejects a ChangeExperimentCellGridSettings command whose Settings is null, using the error that
 * BuildWithError attaches to the rule. The aggregate's Process reads the fields of
 * command.Settings without a null check of its own.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Aggregate.Validators;

public class ChangeCellGridSettingsValidator : CommandValidator<ChangeExperimentCellGridSettings>
{
    public ChangeCellGridSettingsValidator()
    {
        this.RuleFor(item => item.Settings)
            .NotNull()
            .BuildWithError<ChangeExperimentCellGridSettings, ExperimentCellGridSettings>();
    }
}
