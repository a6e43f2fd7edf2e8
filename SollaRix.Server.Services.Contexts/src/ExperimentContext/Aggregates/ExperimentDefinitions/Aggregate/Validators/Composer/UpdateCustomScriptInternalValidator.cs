/*
 * Validates the internal custom-script update command by merging the CellGroupId and ComposerId
 * rule sets with a component rule set that bears the command's own name.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer
{
    public class UpdateCustomScriptInternalValidator : CommandValidator<UpdateCustomScriptInternal>
    {
        public UpdateCustomScriptInternalValidator() : base()
        {
            Include(new CellGroupId<UpdateCustomScriptInternal>());

            Include(new ComposerId<UpdateCustomScriptInternal>());

            // The outer UpdateCustomScriptInternal<T> is a generic class from an imported
            // component namespace, while the type argument is the non-generic command, and C#
            // tells the two apart by their number of type parameters.
            Include(new UpdateCustomScriptInternal<UpdateCustomScriptInternal>());


        }
    }
}
