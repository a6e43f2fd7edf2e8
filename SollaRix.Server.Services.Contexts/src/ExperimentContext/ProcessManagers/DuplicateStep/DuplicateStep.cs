/*
 * The command declares only one property beyond what it inherits from CommandBase. The step to
 * duplicate is therefore identified solely by ComposerStepId, and all other command fields come
 * from the base.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager;
using SollaRix.Server.Contract.Infrastructure.Commands.ProcessManager.Builder;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DuplicateStep
{
    /// <summary>
    /// Requests a copy of the composer step named by ComposerStepId.
    /// </summary>
    public class DuplicateStep : CommandBase, IComposerStepId
    {
        /// <summary>
        /// This is a Guid, so an unset value is the default Guid rather than null.
        /// </summary>
        public Guid ComposerStepId { get; set; }
    }
}
