/*
 * Validates the add-composer command by merging several component rule sets, each built
 * generically over ExperimentAddComposer. FluentValidation's Include copies the included
 * validator's rules into this one, so every rule runs when the command is validated. The errors
 * from all components are then returned together in one result, and the order of the Include calls
 * only sets the order of those errors.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer
{
    public class ExperimentAddComposerValidator : CommandValidator<ExperimentAddComposer>
    {
        public ExperimentAddComposerValidator() : base()
        {

            // The component is closed over the command type, so its property selectors read
            // straight from ExperimentAddComposer.
            Include(new CellGroupId<ExperimentAddComposer>());

            Include(new ComposerId<ExperimentAddComposer>());

            Include(new ScriptId<ExperimentAddComposer>());

            // Removing any of these Include calls drops those checks for this command without a
            // compile error.
            Include(new GraphColumnId<ExperimentAddComposer>());


        }
    }
}
