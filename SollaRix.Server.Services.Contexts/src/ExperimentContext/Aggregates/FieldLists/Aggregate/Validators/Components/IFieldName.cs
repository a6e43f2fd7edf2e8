/*
 * Exposes a read-write field Name string on commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

public interface IFieldName : ICommand
{
    string Name { get; set; }
}
