/*
 * Rejects ChangeConnectionMatrix commands whose ComposerStepMode, Electrode1, Electrode2 or
 * ElectrodeR is null. Each is a separate FluentValidation NotNull rule, so a command missing
 * several values yields one error per missing property. Each rule is finished with the project's
 * BuildWithError extension.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators
{
    public class ChangeConnectionMatrixValidator : CommandValidator<ChangeConnectionMatrix>
    {
        public ChangeConnectionMatrixValidator()
        {
            RuleFor(item => item.ComposerStepMode).NotNull().BuildWithError();
            RuleFor(item => item.Electrode1).NotNull().BuildWithError();
            
            RuleFor(item => item.Electrode2).NotNull().BuildWithError();
            
            RuleFor(item => item.ElectrodeR).NotNull().BuildWithError();
            
        }
    }
}
