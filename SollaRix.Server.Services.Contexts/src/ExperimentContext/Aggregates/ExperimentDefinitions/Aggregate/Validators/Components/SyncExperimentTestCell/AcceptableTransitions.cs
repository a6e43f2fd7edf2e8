/*
 * Requires that a command implementing IAcceptableTransitions carries a value for its transitions
 * enum, as a rule set that other validators can include.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell
{
    public class AcceptableTransitions<T> : ValidatorBase<T>
        where T : IAcceptableTransitions
    {
        public AcceptableTransitions() : base()
        {
            // This only fails on null, so any enum value, including ones with no named member,
            // passes; the rule is finished through BuildWithError from the shared Extentions
            // class.
            this.RuleFor(item => item.AcceptableTestCellTransitionsEnum).NotNull().BuildWithError();
        }
    }
}
