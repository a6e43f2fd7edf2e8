/*
 * Lets any command carrying a limit Guid share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public interface ILimitId : ICommand
{
    Guid LimitId { get; set; }
}
