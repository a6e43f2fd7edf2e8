/*
 * Lets any command carrying a limit condition Guid share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public interface ILimitConditionId : ICommand
{
    Guid LimitConditionId { get; set; }
}
