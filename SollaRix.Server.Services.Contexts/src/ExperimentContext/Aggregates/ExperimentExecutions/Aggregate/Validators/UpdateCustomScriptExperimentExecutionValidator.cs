/*
 * Validator for UpdateCustomScriptExperimentExecution built entirely from three included
 * components. It checks the cell group id, the composer id, and the script body and hash.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators
{
    public class UpdateCustomScriptExperimentExecutionValidator : CommandValidator<UpdateCustomScriptExperimentExecution>
    {
        public UpdateCustomScriptExperimentExecutionValidator()
        {
            // The rules from all three components are merged, and the command fails if any one of
            // them fails.
            Include(new CellGroupId<UpdateCustomScriptExperimentExecution>());
            Include(new ComposerId<UpdateCustomScriptExperimentExecution>());
            // The component and the command share a name. The type argument selects the command
            // class, while the outer generic is the component from Validators.Components.
            Include(new UpdateCustomScriptExperimentExecution<UpdateCustomScriptExperimentExecution>());
        }
    }
}
