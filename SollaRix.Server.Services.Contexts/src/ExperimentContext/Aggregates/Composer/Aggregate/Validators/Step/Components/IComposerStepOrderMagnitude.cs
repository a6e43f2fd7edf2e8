/*
 * Exposes order magnitude as a bare decimal, matching the EIS step property.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepOrderMagnitude : ICommand
{
    decimal OrderMagnitude { get; set; }
}
