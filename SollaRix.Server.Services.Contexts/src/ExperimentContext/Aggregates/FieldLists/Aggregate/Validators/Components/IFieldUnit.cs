/*
 * Exposes a field's Unit as a free-form string on commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

public interface IFieldUnit : ICommand
{
    string Unit { get; set; }
}
