/*
 * Validates the remove-composer command by merging the CellGroupId and ComposerId rule sets, so
 * both are checked whenever the command is validated.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer
{
    public class RemoveComposerValidator : CommandValidator<ExperimentRemoveComposer>
    {
        public RemoveComposerValidator() : base()
        {
            // Both components are built over ExperimentRemoveComposer, so their rules read the
            // command's own properties, and failures from both appear together in one result.
            Include(new CellGroupId<ExperimentRemoveComposer>());

            Include(new ComposerId<ExperimentRemoveComposer>());

           

        }
    }
}
